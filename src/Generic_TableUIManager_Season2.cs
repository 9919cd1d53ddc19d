/*
 * Reskins the generic table for the first current player before the base table setup runs. It
 * swaps the background, gifts, cups, food plate and party image for that player's assets, building
 * every asset name from the player name.
 */
using UnityEngine;

public class Generic_TableUIManager_Season2 : TableUIManager 
{
    public Transform GenericBG;
    public Transform GenericGifts;
    public Transform GenericCups;
    public Transform GenericPartyTime;

    protected override void Start()
    {
        // Only the first entry of CurrentPlayers sets the theme. For a name X, the background
        // loads from Images/Generic/TableBG-X.
        string ponyName = MainController.instance.CurrentPlayers[0];

        tk2dSpriteFromTexture bgSpriteFromTexture = GenericBG.GetComponent<tk2dSpriteFromTexture>();
        bgSpriteFromTexture.texture = Resources.Load("Images/Generic/TableBG-" + ponyName) as Texture;
        bgSpriteFromTexture.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        // The anchor and pixel size are set before ForceBuild so that the rebuilt sprite uses
        // them.
        bgSpriteFromTexture.spriteCollectionSize.pixelsPerMeter = 1;
        bgSpriteFromTexture.ForceBuild();

        // Iterating a Transform visits its direct children, so each gift gets a bottom sprite and
        // its Top child gets the lid sprite.
        foreach (Transform trans in GenericGifts)
        {
            tk2dSprite spr = trans.GetComponent<tk2dSprite>();
            tk2dSprite topSpr = trans.Find("Top").GetComponent<tk2dSprite>();

            spr.SetSprite(ponyName + "-GiftBottom");
            topSpr.SetSprite(ponyName + "-GiftTop");
        }

        foreach (Transform trans in GenericCups)
        {
            tk2dSprite spr = trans.GetComponent<tk2dSprite>();
            tk2dSprite overSpr = trans.Find("Over").GetComponent<tk2dSprite>();

            spr.SetSprite(ponyName + "-Cup");
            overSpr.SetSprite(ponyName + "-Cup-Over");
        }

        FoodItem.GetComponent<tk2dSprite>().SetSprite(ponyName + "-Food-Plate");

        tk2dSpriteFromTexture partyTimeSpriteFromTexture = GenericPartyTime.GetComponent<tk2dSpriteFromTexture>();
        partyTimeSpriteFromTexture.texture = Resources.Load("Images/Ponies/" + ponyName + "/Scan") as Texture;
        partyTimeSpriteFromTexture.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        partyTimeSpriteFromTexture.spriteCollectionSize.pixelsPerMeter = 1;
        partyTimeSpriteFromTexture.ForceBuild();

        GenericPartyTime.GetComponent<tk2dSprite>().scale = Vector3.one * 2;

        // base.Start runs last, after every sprite has been swapped.
        base.Start();
    }
}
