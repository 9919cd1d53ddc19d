/*
 * Skins the party table for the first current player. It loads the background and party textures
 * and switches the gift, cup and food sprites to names prefixed with the player name. It then sets
 * spacing and scale values and runs the base Start.
 */
using UnityEngine;
 
public class Generic_TableUIManager : TableUIManager {
	public Transform GenericBG, GenericGifts, GenericCups, GenericPartyTime;
	
	protected override void Start(){
		string currPlayer = MainController.instance.CurrentPlayers[0];
		
		tk2dSpriteFromTexture BG = GenericBG.GetComponent<tk2dSpriteFromTexture>();
		BG.texture = Resources.Load("Images/Generic/TableBG-" + currPlayer) as Texture;
		BG.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		BG.spriteCollectionSize.pixelsPerMeter = 1f;
		BG.ForceBuild();
		
		foreach(Transform Gift in GenericGifts){
			tk2dSprite BottomGift = Gift.GetComponent<tk2dSprite>();
			// Each gift child needs a "Top" child and each cup an "Over" child; otherwise Find
			// returns null and GetComponent throws.
			tk2dSprite TopGift = Gift.Find("Top").GetComponent<tk2dSprite>();
			BottomGift.SetSprite(currPlayer + "-GiftBottom");
			TopGift.SetSprite(currPlayer + "-GiftTop");
		}
		
		foreach(Transform Cup in GenericCups){
			tk2dSprite BottomCup = Cup.GetComponent<tk2dSprite>();
			tk2dSprite TopCup = Cup.Find("Over").GetComponent<tk2dSprite>();
			BottomCup.SetSprite(currPlayer + "-Cup");
			TopCup.SetSprite(currPlayer + "-Cup-Over");
		}
		
		FoodItem.GetComponent<tk2dSprite>().SetSprite(currPlayer + "-Food-Plate");
		
		tk2dSpriteFromTexture PartyPony = GenericPartyTime.GetComponent<tk2dSpriteFromTexture>();
		// The party image is the player's Scan texture from the pony folder, not an image from the
		// Generic folder.
		PartyPony.texture = Resources.Load("Images/Ponies/" + currPlayer + "/Scan") as Texture;
		PartyPony.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		PartyPony.spriteCollectionSize.pixelsPerMeter = 1f;
		PartyPony.ForceBuild();
		
		GenericPartyTime.GetComponent<tk2dSprite>().scale = Vector3.one * 2f;
		
		centerpieceScale = 0.9f;
		foodSpacingX = 500f;
		foodSpacingY = 500f;
		
		base.Start();
	}
}
