/*
 * Dresses the landing scene for the first current player. It loads that player's banner textures,
 * tints the balloons from the player's four-color palette and places the player's landing pony
 * prefab. It then unloads unused assets and hands over to the base Start. Every resource path and
 * the palette lookup key are built from the player name, so that name must match both the resource
 * folders and one of the palette keys.
 */
using UnityEngine;
using System.Collections.Generic;

public class Generic_LandingUIManager : LandingUIManager {
	public tk2dSpriteFromTexture GenericBanner;
	public tk2dSpriteFromTexture GenericPoleBanner;
	public tk2dSpriteFromTexture[] GenericDropBanners;
	public tk2dSprite[] Balloons;
	public Transform PonyContainer;
	
	/// <summary>
	/// Maps a player name to its palette; SetupColors fills it at the start of Start, so it is null
	/// before then.
	/// </summary>
	Dictionary<string, Color[]> CharacterBalloonColors;
	
	/// <summary>
	/// Each palette holds four colors written as 0–255 channel values divided by 255, since Color
	/// takes components from 0 to 1.
	/// </summary>
	Color[] TrixieColors = new Color[4] {new Color(174f/255f, 115f/255f, 170f/255f), new Color(43f/255f, 144f/255f, 220f/255f), new Color(224f/255f, 152f/255f, 213f/255f), new Color(113f/255f, 198f/255f, 217f/255f)};
	Color[] PrincessCadenceColors = new Color[4] {new Color(118f/255f, 46f/255f, 167f/255f), new Color(254f/255f, 153f/255f, 205f/255f), new Color(40f/255f, 219f/255f, 213f/255f), new Color(229f/255f, 68f/255f, 163f/255f)};
	Color[] LilyBlossomColors = new Color[4] {new Color(219f/255f, 67f/255f, 151f/255f), new Color(245f/255f, 209f/255f, 55f/255f), new Color(237f/255f, 234f/255f, 120f/255f), new Color(207f/255f, 85f/255f, 120f/255f)};
	Color[] BlossomforthColors = new Color[4] {new Color(253f/255f, 248f/255f, 92f/255f), new Color(65f/255f, 150f/255f, 194f/255f), new Color(122f/255f, 198f/255f, 147f/255f), new Color(255f/255f, 160f/255f, 194f/255f)};
	Color[] ButtonbelleColors = new Color[4] {new Color(253f/255f, 157f/255f, 222f/255f), new Color(232f/255f, 192f/255f, 87f/255f), new Color(67f/255f, 190f/255f, 235f/255f), new Color(108f/255f, 84f/255f, 133f/255f)};
	Color[] NurseRedheartColors = new Color[4] {new Color(224f/255f, 74f/255f, 72f/255f), new Color(236f/255f, 167f/255f, 162f/255f), new Color(255f/255f, 255f/255f, 255f/255f), new Color(76f/255f, 123f/255f, 219f/255f)};
	Color[] CocoPommelColors = new Color[4] {new Color(255f/255f, 180f/255f, 156f/255f), new Color(170f/255f, 235f/255f, 241f/255f), new Color(253f/255f, 247f/255f, 232f/255f), new Color(192f/255f, 134f/255f, 200/255f)};
	Color[] StarlightGlimmerColors = new Color[4] {new Color(105f/255f, 184f/255f, 184f/255f), new Color(184f/255f, 184f/255f, 251f/255f), new Color(45f/255f, 39f/255f, 135f/255f), new Color(232f/255f, 197f/255f, 248f/255f)};
	Color[] PurseyPinkColors = new Color[4] {new Color(55f/255f, 160f/255f, 199f/255f), new Color(192f/255f, 57f/255f, 164f/255f), new Color(250f/255f, 122f/255f, 78f/255f), new Color(255f/255f, 220f/255f, 59f/255f)};
	Color[] FlowerWishesColors = new Color[4] {new Color(54f/255f, 180f/255f, 103f/255f), new Color(234f/255f, 227f/255f, 33f/255f), new Color(152f/255f, 218f/255f, 53f/255f), new Color(247f/255f, 103f/255f, 214f/255f)};

	void SetupColors(){
		// Add throws on a repeated key, so each name may appear only once; a new player needs both
		// a palette field and an entry here.
		CharacterBalloonColors = new Dictionary<string, Color[]>();
		CharacterBalloonColors.Add( "Blossomforth", BlossomforthColors);
		CharacterBalloonColors.Add( "Buttonbelle", ButtonbelleColors);
		CharacterBalloonColors.Add( "CocoPommel", CocoPommelColors);
		CharacterBalloonColors.Add( "LilyBlossom", LilyBlossomColors);
		CharacterBalloonColors.Add( "PrincessCadence", PrincessCadenceColors);
		CharacterBalloonColors.Add( "Trixie", TrixieColors);
		CharacterBalloonColors.Add( "NurseRedheart", NurseRedheartColors);
		CharacterBalloonColors.Add( "StarlightGlimmer", StarlightGlimmerColors);
		CharacterBalloonColors.Add( "PurseyPink", PurseyPinkColors);
		CharacterBalloonColors.Add( "FlowerWishes", FlowerWishesColors);
	}

	// Use this for initialization
	protected override void Start () {
		SetupColors();
		
		string currPlayer = MainController.instance.CurrentPlayers[0];
		
		GenericBanner.texture = Resources.Load("Images/Generic/Banner-" + currPlayer) as Texture;
		GenericBanner.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		GenericBanner.spriteCollectionSize.pixelsPerMeter = 1f;
		// ForceBuild rebuilds the sprite so the new texture, the centered anchor and the
		// pixels-per-meter setting take effect.
		GenericBanner.ForceBuild();
		
		GenericPoleBanner.texture = Resources.Load("Images/Generic/PoleBanner-" + currPlayer) as Texture;
		GenericPoleBanner.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		GenericPoleBanner.spriteCollectionSize.pixelsPerMeter = 1f;
		GenericPoleBanner.ForceBuild();
		
		foreach(tk2dSpriteFromTexture banner in GenericDropBanners){
			banner.texture = Resources.Load("Images/Generic/DropBanner-" + currPlayer) as Texture;
			banner.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			banner.spriteCollectionSize.pixelsPerMeter = 1f;
			banner.ForceBuild();
		}
		
		// Balloons take consecutive palette colors, starting at a random index and wrapping: with
		// start 2 and five balloons they get colors 2, 3, 0, 1, 2. The integer Random.Range
		// excludes its upper bound, so the start runs from 0 to Length - 1.
		int startIndex = Random.Range(0, CharacterBalloonColors[currPlayer].Length);
		foreach(tk2dSprite balloon in Balloons){
			balloon.color = CharacterBalloonColors[currPlayer][startIndex];
			startIndex++;
			if(startIndex >= CharacterBalloonColors[currPlayer].Length){
				startIndex = 0;
			}
		}
		
		// Load Character
		GameObject CharResource = Resources.Load("Images/Ponies/" + currPlayer + "/LandingPony") as GameObject;
		// A player without a LandingPony prefab simply gets no pony.
		if(CharResource != null){
			GameObject PonyObj = Instantiate( CharResource ) as GameObject;
			PonyObj.name = "Pony";
			PonyObj.transform.parent = PonyContainer;
			// Copying the prefab's local transform after parenting places the pony relative to
			// PonyContainer as it is set up in the prefab.
			PonyObj.transform.localPosition = CharResource.transform.localPosition;
			PonyObj.transform.localRotation = CharResource.transform.localRotation;
			PonyObj.transform.localScale = CharResource.transform.localScale;
		}
		
		// Releases loaded assets that nothing references any more, before the base setup runs.
		Resources.UnloadUnusedAssets();
		
		base.Start();
	}
}
