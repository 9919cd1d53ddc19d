/*
 * Runs a collection screen with two parts: a horizontal strip of character icons and a scrollable
 * trunk that shows a grid of favors, foods and drinks for the selected character. Start calls
 * SetupGoodies, which builds the Characters list and the icons, then starts GenerateItems for
 * "Common". Every page change goes through the same steps: CleanupItems slides the old cells away
 * and destroys them, GenerateNewItem restarts the GenerateItems coroutine, and Scrunch recolors
 * the icons. The Animating flag is set by the animated Scrunch and cleared by the delayed
 * UnloadAssets, and it blocks the tab buttons and icon clicks in between. currentPage and
 * currentPageName must both point at the same entry in Characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GoodiesUIManager : UIManager {
	/// <summary>
	/// Shows the character's "Scan" texture, which GenerateItems rebuilds for each page;
	/// GenerateNewItem pops its scale in from zero.
	/// </summary>
	public tk2dSpriteFromTexture LevelMeter;
	/// <summary>
	/// Level and XP bar for a character; the Common page hides it.
	/// </summary>
	public ProgressBar Bar;
	/// <summary>
	/// Both title meshes get the same name; on non-Common pages LevelText takes the stroke font and
	/// the character color.
	/// </summary>
	public tk2dTextMesh LevelText;
	public tk2dTextMesh InnerLevelText;
	public tk2dFontData DefaultFontData;
	public tk2dFontData DefaultStrokeFontData;
	
	/// <summary>
	/// Its child "Trunk" holds the live item cells, and its child "Cleanup" receives the outgoing
	/// cells while they slide away.
	/// </summary>
	public tk2dUIScrollableArea Trunk;
	/// <summary>
	/// Cell prefab; the code expects children BG (with Counter/Text, Counter/Star and Frill),
	/// Mystery (with Icon) and Item.
	/// </summary>
	public GameObject TrunkItem;
	public GameObject PurchasePrefab;
	
	public tk2dUIScrollableArea IconScroll;
	/// <summary>
	/// Its child "Container" parents one Icon instance per entry in Characters; each instance is
	/// named after its character.
	/// </summary>
	public Transform Icons;
	public GameObject Icon;
	
	/// <summary>
	/// Gem buttons, hooked up in OnEnable to the sound and sparkle handler.
	/// </summary>
	public tk2dUIItem[] gems;
	
	/// <summary>
	/// Name of the character whose items are shown; it is matched against icon names and read by
	/// UnloadAssets.
	/// </summary>
	[HideInInspector] public string currentPageName = "Common";
	
	//Icon Scrolling
	[HideInInspector] public float scrollContainerRight = 0f;
	[HideInInspector] public float scrollBoundRight = 0f;
	[HideInInspector] public float scrollBoundLeft = 0f;
	/// <summary>
	/// Spacing between icons: icon i sits at local x 110 + 225*i, so the fourth icon (i = 3) is at
	/// 785.
	/// </summary>
	public float scrollOffset = 225f;
	
	/// <summary>
	/// Maps each icon transform to its starting local position; GenerateIcons rebuilds it.
	/// </summary>
	[HideInInspector] public Dictionary<Transform, Vector3> scrollPositions;
	
	string startPage = "Common";
	/// <summary>
	/// Index into Characters; the tab buttons wrap it at both ends.
	/// </summary>
	int currentPage = 0;
	
	/// <summary>
	/// Paging order: "Common" first, then the major characters, then the minor ones; the icon order
	/// follows the same list.
	/// </summary>
	List<string> Characters;
	
	/// <summary>
	/// True from an animated Scrunch until UnloadAssets runs, about 0.75 s later; navigation is
	/// ignored in that time.
	/// </summary>
	bool Animating;
	
	//spike_23 tutorial reminder
	int TutorialReminder = 0;
	/// <summary>
	/// TutorialReminder starts at 0, so the first mystery shake shows spike_23; after that the
	/// counter resets to 5, so the reminder comes on shakes 1, 6, 11 and so on.
	/// </summary>
	int TutorialReminderMax = 5;
	
	/// <summary>
	/// Sprite collection used by the current food or drink section; it is reassigned before each
	/// section.
	/// </summary>
	private tk2dSpriteCollectionData data;
	
	//Item scaling
	float thumbnailSize = 240f;
	
	//Banish Z fighting forever!
	float goodieOffset = 0.2f;
	
	/// <summary>
	/// Paired with OnDisable, so each enable and disable cycle adds and then removes one gem
	/// handler per gem.
	/// </summary>
	protected override void OnEnable () {
		if(gems != null) {
			foreach (tk2dUIItem g in gems) {
				g.OnClickUIItem += HandleGemClick;
			}
		}
		
		base.OnEnable();
	}
	
	protected override void OnDisable () {
		if(gems != null) {
			foreach (tk2dUIItem g in gems) {
				g.OnClickUIItem -= HandleGemClick;
			}
		}
		
		base.OnDisable();
	}
	
	/// <summary>
	/// Every gem plays the same pop sound, Gem1 with default arguments and the others with a final
	/// argument from 0.5 to 1.75, and fires the gem's child "Sparkle". Names not listed here do
	/// nothing.
	/// </summary>
	void HandleGemClick (tk2dUIItem clickedItem) {
		switch(clickedItem.name) {
		case "Gem1":
			SoundManager.PlaySound("sfx12_icon_pop");
			clickedItem.transform.Find("Sparkle").GetComponent<LandingSparkle>().PlaySparkle();
			break;
			
		case "Gem2":
			SoundManager.PlaySound("sfx12_icon_pop", true, true, 0, 0.75f);
			clickedItem.transform.Find("Sparkle").GetComponent<LandingSparkle>().PlaySparkle();
			break;
			
		case "Gem3":
			SoundManager.PlaySound("sfx12_icon_pop", true, true, 0, 0.5f);
			clickedItem.transform.Find("Sparkle").GetComponent<LandingSparkle>().PlaySparkle();
			break;
			
		case "Gem4":
			SoundManager.PlaySound("sfx12_icon_pop", true, true, 0, 1.25f);
			clickedItem.transform.Find("Sparkle").GetComponent<LandingSparkle>().PlaySparkle();
			break;
			
		case "Gem5":
			SoundManager.PlaySound("sfx12_icon_pop", true, true, 0, 1.5f);
			clickedItem.transform.Find("Sparkle").GetComponent<LandingSparkle>().PlaySparkle();
			break;
		
		case "Gem6":
			SoundManager.PlaySound("sfx12_icon_pop", true, true, 0, 1.75f);
			clickedItem.transform.Find("Sparkle").GetComponent<LandingSparkle>().PlaySparkle();
			break;
		}
	}
	
	/// <summary>
	/// Routes buttons by object name; Home and Scan fade to other scenes, and the tab buttons page
	/// through Characters.
	/// </summary>
	protected override void HandleClick (tk2dUIItem clickedItem) {
		switch(clickedItem.name) {
		case "HomeButton":
			SoundManager.PlaySound("sfx1_interface_button");
			MainController.instance.FadeOutToScene("Home");
			break;
		
		case "ScanButton":
			SoundManager.PlaySound("sfx1_interface_button");
			MainController.instance.FadeOutToScene("PonyZappar");
			break;
			
		case "LeftTabButton":
			GoToPrevious();
			break;
		
		case "RightTabButton":
			GoToNext();
			break;
		}
	}
	
	/// <summary>
	/// SetupGoodies must run first so Characters exists. A saved LastSeenCharacter opens that page
	/// with its icon centered, and clearing it makes later visits start at Common.
	/// </summary>
	protected override void Start () {
		SetupGoodies();
		if(!string.IsNullOrEmpty(SaveManager.LastSeenCharacter)) {
			GoToCharacter(SaveManager.LastSeenCharacter, true);
			
			SaveManager.LastSeenCharacter = string.Empty;
		}
		
		base.Start();
	}
	
	protected override void Init () {
		TutorialManager.instance.CallTutorial("spike_22", true, false, false);
		
		base.Init();
	}
	
	/// <summary>
	/// Resets the whole screen to the Common page. StopAllCoroutines runs before the new
	/// GenerateItems starts, so only one fill of the trunk runs at a time.
	/// </summary>
	void SetupGoodies () {
		SaveManager.SetGoodiesShake(false);
		
		GenerateCharacters();
		
		Bar.SetBar(0f);
		Bar.gameObject.SetActive(false);
		
		currentPage = 0;
		
		currentPageName = startPage;
		GenerateIcons();

		StopAllCoroutines();
		StartCoroutine(GenerateItems(startPage));
	}
	
	/// <summary>
	/// Wraps around: with four characters, moving on from index 3 goes back to 0. CleanupItems runs
	/// before currentPageName changes, but its delayed UnloadAssets reads the new name, so the new
	/// character's sounds stay loaded.
	/// </summary>
	void GoToNext () {
		if(Animating) {
			return;
		}
		
		SoundManager.PlaySound("sfx9_general_tap");
		currentPage++;
		
		if(currentPage >= Characters.Count) {
			currentPage = 0;
		}
		
		CleanupItems();
		
		currentPageName = Characters[currentPage];
		
		GenerateNewItem();
		
		Scrunch();
	}
	
	/// <summary>
	/// Mirror of GoToNext: going back from index 0 lands on Characters.Count-1.
	/// </summary>
	void GoToPrevious () {
		if(Animating) {
			return;
		}
		
		SoundManager.PlaySound("sfx9_general_tap");
		currentPage--;
		
		if(currentPage < 0) {
			currentPage = Characters.Count-1;
		}
		
		CleanupItems();
		
		currentPageName = Characters[currentPage];
		
		GenerateNewItem();
		
		Scrunch();
	}
	
	/// <summary>
	/// Does not check Animating itself; HandleIconClick does that check before calling it. A name
	/// missing from Characters gives IndexOf -1, so a later GoToNext would land on index 0.
	/// </summary>
	public void GoToCharacter (string type, bool scroll = false) {
		SoundManager.PlaySound("sfx9_general_tap");
		currentPage = Characters.IndexOf(type);
		
		CleanupItems();
		
		currentPageName = type;
		
		GenerateNewItem();
		
		Scrunch(false, scroll);
	}
	
	/// <summary>
	/// Sets the meter scale to zero, then an OutBack tween overshoots on its way to 1.15 over 0.25
	/// s, which gives the pop. After that the item coroutine restarts for currentPageName.
	/// </summary>
	void GenerateNewItem () {
		tk2dSprite obj = LevelMeter.GetComponent<tk2dSprite>();
		obj.scale = Vector3.zero;
		
		DOTween.Kill(obj.scale, false);
		
		DOTween.To(()=> obj.scale, x=> obj.scale = x, Vector3.one * 1.15f, 0.25f)
			.SetEase(Ease.OutBack);
		
		StopAllCoroutines();
		StartCoroutine(GenerateItems(currentPageName));
	}
	
	/// <summary>
	/// Copies the children into a list first, because moving a child to "Cleanup" changes the
	/// collection being looped over.
	/// </summary>
	void CleanupItems () {
		
		List<Transform> t = new List<Transform>();
		
		foreach(Transform child in Trunk.transform.Find("Trunk")) {
			t.Add(child);
		}
		
		int i = 1;
		
		foreach(Transform child in t) {
			child.parent = Trunk.transform.Find("Cleanup");
			
			// SetRelative adds this to the current y, so each cell slides by the trunk's content
			// length and is destroyed when its 0.5 s move ends.
			float yPos = Trunk.ContentLength;
			
			if(child.name == "PurchaseMessage") {
				//Trigger the bottom drop off message properly
				yPos = 1250f;
			}
			
			GameObject obj = child.gameObject;
			child
				.DOLocalMoveY(yPos, 0.5f)
				.SetRelative()
				.SetEase(Ease.OutQuad)
				.OnComplete(()=> { CleanupItem(obj); });
			
			i++;
		}
		
		//WARNING: This is a hack to delay the unloading enough so I don't need to hook into
		//the animations for clean up.
		float TweenFloat = 0f;
		// The dummy tween is only a 0.75 s timer, longer than the 0.5 s slide. Killing it by id
		// restarts the timer on quick page changes, so UnloadAssets runs once, after the last
		// change.
		DOTween.Kill("CleanFloat", false);
		
		DOTween.To(()=> TweenFloat, x=> TweenFloat = x, 0f, 0.75f)
			.OnComplete(UnloadAssets)
			.SetId("CleanFloat");
	}
	
	/// <summary>
	/// Unloads the sound effects of every character except the current page (Common included unless
	/// Common is shown), then frees assets that are no longer referenced. Clearing Animating here
	/// ends the page change.
	/// </summary>
	void UnloadAssets () {
		print("Unload Goodie Sheets");
		
		//Release Sound.
		if(currentPageName != "Common") {
			SoundManager.UnloadSFX("Common");
		}
		
		foreach(string c in SaveManager.MajorAvailableCharacters) {
			if(c != currentPageName) {
				SoundManager.UnloadSFX(c);
			}
		}
		
		foreach(string c in SaveManager.MinorAvailableCharacters) {
			if(c != currentPageName) {
				SoundManager.UnloadSFX(c);
			}
		}
		
		
		Resources.UnloadUnusedAssets();
		Animating = false;
	}
	
	/// <summary>
	/// Calls Clear on the Item's texture sprite, when there is one, before the cell is destroyed.
	/// </summary>
	void CleanupItem (GameObject obj) {
		if(obj.transform.Find("Item") && obj.transform.Find("Item").GetComponent<tk2dSpriteFromTexture>()) {
			tk2dSpriteFromTexture s = obj.transform.Find("Item").GetComponent<tk2dSpriteFromTexture>();
			s.Clear();
		}
		
		GameObject.Destroy(obj);
	}
	
	/// <summary>
	/// Builds the same order the icons and paging use: Common, then major, then minor available
	/// characters.
	/// </summary>
	void GenerateCharacters () {
		Characters = new List<string>();
		
		Characters.Add("Common");
		
		foreach(string c in SaveManager.MajorAvailableCharacters) {
			Characters.Add(c);
		}
		
		foreach(string c in SaveManager.MinorAvailableCharacters) {
			Characters.Add(c);
		}
	}
	
	/// <summary>
	/// Lays out one icon per character, loads each thumbnail from
	/// Images/Ponies/&lt;name&gt;/Thumbnail and hooks up its click. pixelsPerMeter 1 makes one
	/// texture pixel one unit. It then applies the selection colors with no animation and measures
	/// the scroll length.
	/// </summary>
	void GenerateIcons () {
		
		foreach(Transform child in Icons.Find("Container")) {
			GameObject.Destroy(child.gameObject);
		}
		
		float offset = scrollOffset;
		
		scrollBoundLeft = -450;
		
		scrollPositions = new Dictionary<Transform, Vector3>();
		
		int i = 0;
		foreach(string c in Characters) {
			GameObject obj = Instantiate(Icon) as GameObject;
			obj.name = c;
			obj.transform.parent = Icons.Find("Container");
			obj.transform.localPosition = new Vector3(110f + (offset * i), 0f, 0f);
			obj.transform.localScale = Vector3.one;
			
			tk2dSpriteFromTexture sprite = obj.GetComponent<tk2dSpriteFromTexture>();
			sprite.texture = (Texture) Resources.Load("Images/Ponies/" + c + "/Thumbnail");
			sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			sprite.spriteCollectionSize.pixelsPerMeter = 1f;
					
			sprite.ForceBuild();
			
			obj.GetComponent<tk2dUIItem>().OnClickUIItem += HandleIconClick;
			RestoreButtonUpDown(obj.GetComponent<tk2dUIItem>());
			
			if(obj.transform.position.x > scrollBoundRight) {
				scrollBoundRight = obj.transform.position.x;
			}
			
			if(obj.transform.localPosition.x > scrollContainerRight) {
				scrollContainerRight = obj.transform.localPosition.x;
			}
			
			scrollPositions.Add(obj.transform, obj.transform.localPosition);
			
			i++;
		}
		
		Scrunch(true);
		
		Icons.GetComponent<tk2dUIScrollableArea>().ContentLength = Icons.GetComponent<tk2dUIScrollableArea>().MeasureContentLength();
	}
	
	/// <summary>
	/// Ignores clicks during a transition and clicks on the page already shown.
	/// </summary>
	void HandleIconClick (tk2dUIItem clickedItem) {
		if(Animating) {
			return;
		}
		
		if(clickedItem.name == currentPageName) {
			return;
		}
		
		GoToCharacter(clickedItem.name);
	}
	
	/// <summary>
	/// The current page's icon goes to 50% gray and all others to white, over 0.25 s or at once
	/// when instant. Only the non-instant call sets Animating, so setup does not block input.
	/// </summary>
	void Scrunch (bool instant = false, bool scroll = false) {
		if(!instant) {
			Animating = true;
		}
		
		float offset = scrollOffset;
		
		int i = 0;
		foreach(Transform child in Icons.Find("Container")) {
			tk2dSprite sprite = child.GetComponent<tk2dSprite>();
			
			DOTween.Kill(sprite, false);
			
			if(child.name != currentPageName) {
				if(instant) {
					sprite.color = new Color(1f, 1f, 1f, 1f);
				}
				else {
					DOTween.To(()=> sprite.color, x=> sprite.color = x, new Color(1f, 1f, 1f, 1f), 0.25f)
						.SetEase(Ease.OutQuad);
				}
				
				i++;
			}
			else {
				//Center the current focus
				if(scroll) {
					// Gives a normalized scroll value that puts the icon half a spacing from the
					// left edge. Example: an icon at 560 with spacing 225 gives 447.5; with a
					// content length of 1400 and a visible length of 900 the value is 447.5/500 =
					// 0.895.
					IconScroll.Value = ((child.localPosition.x - (scrollOffset * 0.5f)) / (IconScroll.ContentLength - IconScroll.VisibleAreaLength));
				}
				
				if(instant) {
					sprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
				}
				else {
					DOTween.To(()=> sprite.color, x=> sprite.color = x, new Color(0.5f, 0.5f, 0.5f, 1f), 0.25f)
						.SetEase(Ease.OutQuad);
				}
			}
		}
	}
	
	/// <summary>
	/// Coroutine that fills the trunk for one character. It sets the header, then builds three
	/// two-column grids (favors at x -665, food at -125, drinks at 415) one cell per frame, then
	/// runs a staggered drop-in reveal over every cell.
	/// </summary>
	IEnumerator GenerateItems (string type) {
		
		LevelMeter.texture = (Texture) Resources.Load("Images/Ponies/" + type + "/Scan");
		LevelMeter.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		LevelMeter.spriteCollectionSize.pixelsPerMeter = 1f;
		
		LevelMeter.ForceBuild();
		
		SoundManager.LoadSFX(type);
				
		// For Common: English shows both texts with the purple outer color, while other languages
		// show only a white LevelText. Either way the bar is hidden.
		if(type == "Common") {
			SaveManager.SetLocalizedString("pony", type.ToLower(), LevelText);
			
			if(SaveManager.LANGUAGE == "en") {
				SaveManager.SetLocalizedString("pony", type.ToLower(), InnerLevelText);
				
				LevelText.color = new Color(102f/255f, 41f/255f, 140f/255f, 1f);
			}
			else {
				LevelText.color = new Color(1f, 1f, 1f, 1f);
				InnerLevelText.renderer.enabled = false;
			}
			
			Bar.gameObject.SetActive(false);
		}
		else {
			// Restores the fonts and localization that the Common branch may have changed, then
			// writes the character name split at its capitals and in upper case.
			LevelText.font = DefaultStrokeFontData;
			LevelText.Commit();
			
			InnerLevelText.font = DefaultFontData;
			InnerLevelText.Commit();
			
			LevelText.GetComponent<LocalizedText>().ResetLocalization();
			
			LevelText.renderer.enabled = true;
			InnerLevelText.renderer.enabled = true;
			
			string ponyName = SaveManager.GetCorrectedPonyName(type);
			
			LevelText.text = SplitCamelCase(ponyName).ToUpper();
			InnerLevelText.text = SplitCamelCase(ponyName).ToUpper();
			LevelText.color = SaveManager.CharacterBGColors[type];
			
			Bar.gameObject.SetActive(true);
			
			// At or above the maximum level, a star replaces the level number and the bar fills
			// completely; below it, the bar fills to the stored XP value.
			if(SaveManager.GetPonyLevel(currentPageName) >= SaveManager.CharacterMaxLevels[currentPageName]) {
				Bar.transform.Find("Level").Find("Text").gameObject.SetActive(false);
				Bar.transform.Find("Level").Find("Lock").gameObject.SetActive(false);
				Bar.transform.Find("Level").Find("Star").gameObject.SetActive(true);
				
				Bar.SetBar(0f);
				Bar.SetBG(0f);
				Bar.FillBar(1f, 0.5f);
				Bar.FillBG(1f, 0f);
			}
			else {
				Bar.transform.Find("Level").Find("Text").gameObject.SetActive(true);
				Bar.transform.Find("Level").Find("Lock").gameObject.SetActive(false);
				Bar.transform.Find("Level").Find("Star").gameObject.SetActive(false);
				
				Bar.SetBar(0f);
				Bar.SetBG(0f);
				Bar.FillBar(SaveManager.GetPonyXP(currentPageName), 0.5f);
				Bar.FillBG(1f, 0f);
				
			}
			
			
			Bar.SetColor(SaveManager.CharacterBGColors[type]);
			
			tk2dSprite lockicon = Bar.transform.Find("Level").Find("Lock").GetComponent<tk2dSprite>();
			lockicon.color = SaveManager.CharacterBGColors[type];
			
			tk2dSprite staricon = Bar.transform.Find("Level").Find("Star").GetComponent<tk2dSprite>();
			staricon.color = SaveManager.CharacterBGColors[type];
			
			tk2dTextMesh txt = Bar.transform.Find("Level").Find("Text").GetComponent<tk2dTextMesh>();
			txt.text = SaveManager.GetPonyLevel(type).ToString();
			txt.color = SaveManager.CharacterBGColors[type];
		}
		
		//Set up initial offsets
		float startOffsetY = -175f;
		
		// Columns are 250 apart and rows go 255 down from -175: the fifth cell (col 0, row 2) sits
		// at y -685.
		float xOffset = 250f;
		float yOffset = -255f;
		
		int col = 0;
		int row = 0;
		
		//Generate Favors
		col = 0;
		row = 0;
		
		// Each favor sits 0.2 further toward the camera than the one before, for example -0.6 for
		// the fourth, so overlapping favor cells don't z-fight.
		int zOffset = 0;
		
		// foreach casts each loaded asset to GameObject, so this folder must hold only prefabs.
		foreach(GameObject tex in Resources.LoadAll("Items/" + type + "/Favors")) {
			
			GameObject obj = Instantiate(this.TrunkItem) as GameObject;
			
			obj.name = tex.name;
			
			obj.transform.parent = Trunk.transform.Find("Trunk");
			//Common offset
			obj.transform.localPosition = new Vector3(-665f + (xOffset * col), startOffsetY + (yOffset * row), -goodieOffset*zOffset);
			
			GameObject.Destroy(obj.transform.Find("Item").gameObject);
			
			// The favor prefab takes over the "Item" role that the reveal loop and CleanupItem
			// look up by name.
			GameObject favor = Instantiate(tex) as GameObject;
			favor.name = "Item";
			favor.transform.parent = obj.transform;
			favor.transform.localPosition = new Vector3(0f, 0f, -1f);
			
			favor.SetActive(false);
			
			favor.GetComponent<tk2dUIItem>().ManuallySetParent(Trunk.GetComponent<tk2dUIItem>());
			
			obj.transform.Find("Mystery").GetComponent<tk2dUIItem>().ManuallySetParent(Trunk.GetComponent<tk2dUIItem>());
			
			tk2dTextMesh count = obj.transform.Find("BG").Find("Counter").Find("Text").GetComponent<tk2dTextMesh>();
			tk2dSprite countStar = obj.transform.Find("BG").Find("Counter").Find("Star").GetComponent<tk2dSprite>();
			
			// Counter rule: above 99 shows a star, 1 or less hides the counter, and anything else
			// shows the number, so 5 shows "5" and 150 shows a star.
			int itemCount = SaveManager.GetItemSeen(tex.name);
			
			if(itemCount > 99) {
				count.gameObject.SetActive(false);
				countStar.gameObject.SetActive(true);
			}
			else if(itemCount <= 1) {
				//Hide the counter completely
				obj.transform.Find("BG").Find("Counter").renderer.enabled = false;
				count.gameObject.SetActive(false);
				countStar.gameObject.SetActive(false);
			}
			else {
				count.gameObject.SetActive(true);
				countStar.gameObject.SetActive(false);
				count.text = itemCount.ToString();
			}
			
			tk2dSprite boxSprite = obj.transform.Find("Mystery").GetComponent<tk2dSprite>();
			tk2dSprite iconSprite = obj.transform.Find("Mystery").Find("Icon").GetComponent<tk2dSprite>();
			iconSprite.gameObject.SetActive(false);
			
			// Special items get a gift box with an "Icon-<set>" badge. The frill is switched on
			// but stays invisible until the reveal loop turns its renderer on.
			if(SaveManager.CheckSpecialItem(tex.name)) {
				boxSprite.SetSprite ("Special-Gift");
				iconSprite.SetSprite("Icon-" + SaveManager.GetSpecialItemSet(tex.name));
				iconSprite.gameObject.SetActive(true);
			
				obj.transform.Find("BG").Find("Frill").gameObject.SetActive(true);
				obj.transform.Find("BG").Find("Frill").renderer.enabled = false;
			}
			
			obj.transform.Find("Mystery").GetComponent<tk2dUIItem>().OnClickUIItem += HandleMysteryClick;
			
			// Every part stays hidden, with a transparent BG, until the reveal pass, so half-built
			// cells never show up.
			obj.transform.Find("Mystery").gameObject.SetActive(false);
			obj.transform.Find("Item").gameObject.SetActive(false);
			
			obj.transform.Find("BG").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			
			zOffset++;
			
			col++;
			// Two columns per row: col goes 0, 1, then wraps and row increases.
			if(col >= 2) {
				col = 0;
				row++;
			}
			
			// Yielding after each cell spreads the instantiation over frames.
			yield return null;
		}
		
		// Common uses the shared food collection; other characters use one collection that holds
		// both their food and their drinks.
		if(type == "Common") {
			//Specific Food Data
			data = Resources.Load<tk2dSpriteCollectionData>("Items/Collections/Food/Shared-FoodCollection");
		}
		else {
			data = Resources.Load<tk2dSpriteCollectionData>("Items/Collections/FoodDrinks/" + type + "-FoodDrinkCollection");
		}
		
		col = 0;
		row = 0;
		
		foreach(string s in SaveManager.GetItemManifest(type, "Food")) {
			GameObject obj = Instantiate(this.TrunkItem) as GameObject;
			
			obj.name = s;
			
			obj.transform.parent = Trunk.transform.Find("Trunk");
			//Common offset -125
			obj.transform.localPosition = new Vector3(-125f + (xOffset * col), startOffsetY + (yOffset * row), 0f);
			
			// Removing the texture sprite leaves the Item's tk2dSprite to draw from the
			// collection.
			GameObject.Destroy(obj.transform.Find("Item").GetComponent<tk2dSpriteFromTexture>());
			
			tk2dSprite sprite = obj.transform.Find("Item").GetComponent<tk2dSprite>();
			
			//Load sprite
			sprite.SetSprite(data, s + "_1");
			
			float thumbnailOffset = 0;
			// A lookup of "<name>_4_2" that does not return id 0 means the food has lick frames;
			// then frame _4 is shown and the target height shrinks by 40.
			if(sprite.GetSpriteIdByName(s + "_4" + "_2") != 0) {
				//Food collections can have lick sprites. We want the end result for these.
				sprite.SetSprite(s + "_4");
				thumbnailOffset = 40f;
			}
			
			Bounds b = sprite.GetUntrimmedBounds();
			
			// Scales the untrimmed height to the target: a 400-unit-tall sprite with lick frames
			// gets 200/400 = 0.5, and without them 240/400 = 0.6.
			float size = (thumbnailSize - thumbnailOffset) / b.size.y;
			
			sprite.transform.localScale = Vector3.one * size;
			
			obj.transform.Find("Mystery").GetComponent<tk2dUIItem>().ManuallySetParent(Trunk.GetComponent<tk2dUIItem>());
			
			tk2dTextMesh count = obj.transform.Find("BG").Find("Counter").Find("Text").GetComponent<tk2dTextMesh>();
			tk2dSprite countStar = obj.transform.Find("BG").Find("Counter").Find("Star").GetComponent<tk2dSprite>();
			
			int itemCount = SaveManager.GetItemSeen(s);
			
			if(itemCount > 99) {
				count.gameObject.SetActive(false);
				countStar.gameObject.SetActive(true);
			}
			else if(itemCount <= 1) {
				//Hide the counter completely
				obj.transform.Find("BG").Find("Counter").renderer.enabled = false;
				count.gameObject.SetActive(false);
				countStar.gameObject.SetActive(false);
			}
			else {
				count.gameObject.SetActive(true);
				countStar.gameObject.SetActive(false);
				count.text = itemCount.ToString();
			}
			
			tk2dSprite boxSprite = obj.transform.Find("Mystery").GetComponent<tk2dSprite>();
			tk2dSprite iconSprite = obj.transform.Find("Mystery").Find("Icon").GetComponent<tk2dSprite>();
			iconSprite.gameObject.SetActive(false);
			
			if(SaveManager.CheckSpecialItem(s)) {
				boxSprite.SetSprite("Special-Gift");
				iconSprite.SetSprite("Icon-" + SaveManager.GetSpecialItemSet(s));
				iconSprite.gameObject.SetActive(true);
			
				obj.transform.Find("BG").Find("Frill").gameObject.SetActive(true);
				obj.transform.Find("BG").Find("Frill").renderer.enabled = false;
			}
			
			obj.transform.Find("Mystery").GetComponent<tk2dUIItem>().OnClickUIItem += HandleMysteryClick;
			
			obj.transform.Find("Mystery").gameObject.SetActive(false);
			obj.transform.Find("Item").gameObject.SetActive(false);
			
			obj.transform.Find("BG").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			
			col++;
			if(col >= 2) {
				col = 0;
				row++;
			}
			
			yield return null;
		}
		
		if(type == "Common") {
			//Specific Drink Data
			data = Resources.Load<tk2dSpriteCollectionData>("Items/Collections/Drinks/Shared-DrinkCollection");
		}
		else {
			data = Resources.Load<tk2dSpriteCollectionData>("Items/Collections/FoodDrinks/" + type + "-FoodDrinkCollection");
		}
		
		col = 0;
		row = 0;
		
		foreach(string s in SaveManager.GetItemManifest(type, "Drinks")) {
			GameObject obj = Instantiate(this.TrunkItem) as GameObject;
			
			obj.name = s;
			
			obj.transform.parent = Trunk.transform.Find("Trunk");
			//Common offset 415
			obj.transform.localPosition = new Vector3(415f + (xOffset * col), startOffsetY + (yOffset * row), 0f);
			
			GameObject.Destroy(obj.transform.Find("Item").GetComponent<tk2dSpriteFromTexture>());
			
			tk2dSprite sprite = obj.transform.Find("Item").GetComponent<tk2dSprite>();
			
			//Load sprite
			sprite.SetSprite(data, s);
			
			Bounds b = sprite.GetUntrimmedBounds();
			
			float size = thumbnailSize / b.size.y;
			
			sprite.transform.localScale = Vector3.one * size;
			
			obj.transform.Find("Mystery").GetComponent<tk2dUIItem>().ManuallySetParent(Trunk.GetComponent<tk2dUIItem>());
			
			tk2dTextMesh count = obj.transform.Find("BG").Find("Counter").Find("Text").GetComponent<tk2dTextMesh>();
			tk2dSprite countStar = obj.transform.Find("BG").Find("Counter").Find("Star").GetComponent<tk2dSprite>();
			
			int itemCount = SaveManager.GetItemSeen(s);
			
			if(itemCount > 99) {
				count.gameObject.SetActive(false);
				countStar.gameObject.SetActive(true);
			}
			else if(itemCount <= 1) {
				//Hide the counter completely
				obj.transform.Find("BG").Find("Counter").renderer.enabled = false;
				count.gameObject.SetActive(false);
				countStar.gameObject.SetActive(false);
			}
			else {
				count.gameObject.SetActive(true);
				countStar.gameObject.SetActive(false);
				count.text = itemCount.ToString();
			}
			
			tk2dSprite boxSprite = obj.transform.Find("Mystery").GetComponent<tk2dSprite>();
			tk2dSprite iconSprite = obj.transform.Find("Mystery").Find("Icon").GetComponent<tk2dSprite>();
			iconSprite.gameObject.SetActive(false);
			
			if(SaveManager.CheckSpecialItem(s)) {
				boxSprite.SetSprite ("Special-Gift");
				iconSprite.SetSprite("Icon-" + SaveManager.GetSpecialItemSet(s));
				iconSprite.gameObject.SetActive(true);
			
				obj.transform.Find("BG").Find("Frill").gameObject.SetActive(true);
				obj.transform.Find("BG").Find("Frill").renderer.enabled = false;
			}
			
			obj.transform.Find("Mystery").GetComponent<tk2dUIItem>().OnClickUIItem += HandleMysteryClick;
			
			obj.transform.Find("Mystery").gameObject.SetActive(false);
			obj.transform.Find("Item").gameObject.SetActive(false);
			
			obj.transform.Find("BG").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			
			col++;
			if(col >= 2) {
				col = 0;
				row++;
			}
			
			yield return null;
		}
		
		// Measures only after all cells exist; the extra 50 pads the bottom, and Value 0 returns
		// to the top.
		Trunk.ContentLength = Trunk.MeasureContentLength() + 50f;
		Trunk.Value = 0f;
		
		// Each cell's drop is delayed by 0.01*i with i starting at 1, so the tenth cell starts 0.1
		// s after the reveal begins.
		float delayTime = 0.01f;
		float animTime = 0.25f;
		
		int i = 1;
		foreach(Transform t in Trunk.transform.Find("Trunk")) {
			
			t.Find("BG").Find("Counter").gameObject.SetActive(true);
			t.Find("BG").Find("Frill").renderer.enabled = true;
			
			float origY = 0f;
			
			// Favors have three states: unlocked and seen shows the item; unlocked but unseen
			// shows a shakeable mystery box; locked shows a dimmed box with its TrunkItem disabled
			// and no sparkles.
			if(t.Find("Item").GetComponent<FavorItem>()) {
				if(SaveManager.GetItemUnlocked(t.name)) {
					if(SaveManager.GetItemSeen(t.name) > 0) {
						t.Find("Mystery").gameObject.SetActive(false);
						t.Find("Item").gameObject.SetActive(true);
						
						origY = t.Find("Item").localPosition.y;
						
						// Every revealed part is moved 1000 down and then tweened back to the y it
						// was built at.
						t.Find("Item").localPosition += Vector3.down * 1000f;
						
						t.Find("Item")
							.DOLocalMoveY(origY, animTime)
							.SetEase(Ease.OutBack)
							.SetDelay(delayTime * i);
					}
					else {
						t.Find("Mystery").gameObject.SetActive(true);
						t.Find("Item").gameObject.SetActive(false);
						
						origY = t.Find("Mystery").localPosition.y;
						
						t.Find("Mystery").localPosition += Vector3.down * 1000f;
						
						t.Find("Mystery")
							.DOLocalMoveY(origY, animTime)
							.SetEase(Ease.OutBack)
							.SetDelay(delayTime * i);
					}
				}
				else {
					t.Find("Mystery").gameObject.SetActive(true);
					t.Find("Item").gameObject.SetActive(false);
					
					if(t.Find("Mystery").GetComponent<tk2dSprite>()) {
						t.Find("Mystery").GetComponent<tk2dSprite>().color = new Color(0f, 0f, 0f, 0.5f);
					}
					
					if(t.Find("Mystery").Find("Icon").GetComponent<tk2dSprite>()) {
						t.Find("Mystery").Find("Icon").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.2f);
					}
					
					t.Find("Mystery").GetComponent<TrunkItem>().enabled = false;
					
					foreach(Transform child in t.Find("Mystery")) {
						if(child.name == "Sparkle") {
							child.gameObject.SetActive(false);
						}
					}
					
					origY = t.Find("Mystery").localPosition.y;
						
					t.Find("Mystery").localPosition += Vector3.down * 1000f;
					
					t.Find("Mystery")
						.DOLocalMoveY(origY, animTime)
						.SetEase(Ease.OutBack)
						.SetDelay(delayTime * i);
				}
			}
			else {
				// Food and drink cells always show their item, dimmed to translucent black while
				// still locked.
				t.Find("Mystery").gameObject.SetActive(false);
				t.Find("Item").gameObject.SetActive(true);
				
				//Dim items that are still locked
				if(!SaveManager.GetItemUnlocked(t.name) && t.Find("Item").GetComponent<tk2dSprite>()) {
					t.Find("Item").GetComponent<tk2dSprite>().color = new Color(0f, 0f, 0f, 0.5f);
				}
				
				origY = t.Find("Item").localPosition.y;
						
				t.Find("Item").localPosition += Vector3.down * 1000f;
					
				t.Find("Item")
					.DOLocalMoveY(origY, animTime)
					.SetEase(Ease.OutBack)
					.SetDelay(delayTime * i);
			}
			
			// The BG, transparent since creation, turns opaque and slides back up with no per-cell
			// delay.
			origY = t.Find("BG").localPosition.y;
						
			t.Find("BG").localPosition += Vector3.down * 1000f;
			t.Find("BG").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
				
			t.Find("BG")
				.DOLocalMoveY(origY, animTime)
				.SetEase(Ease.OutCubic);
			
			i++;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Reads the lock state by the cell's name, which GenerateItems sets to the item name. Boxes
	/// still moving, such as mid drop-in, ignore clicks. Each valid shake plays the box sound and
	/// the favor's own sound, ticks the tutorial reminder, then shakes the box.
	/// </summary>
	void HandleMysteryClick (tk2dUIItem clickedItem) {
		if(!SaveManager.GetItemUnlocked(clickedItem.transform.parent.name)) {
			return;
		}
		
		if(DOTween.IsTweening(clickedItem.transform)) {
			return;
		}
		
		SoundManager.PlaySound("sfx47_box_shake");
		
		if(clickedItem.transform.parent.Find("Item").GetComponent<FavorItem>()) {
			clickedItem.transform.parent.Find("Item").GetComponent<FavorItem>().HandleSound();
		}
		
		TutorialReminder--;
		
		if(TutorialReminder <= 0) {
			TutorialReminder = TutorialReminderMax;
			TutorialManager.instance.CallTutorial("spike_23", false);
		}
		
		clickedItem.GetComponent<TrunkItem>().ShakeItem();
	}

	/// <summary>
	/// Sends the current cells off through CleanupItems, then rebuilds the screen from the Common
	/// page.
	/// </summary>
	protected override void StopScanning () {
		base.StopScanning();
		CleanupItems();
		
		SetupGoodies();
	}
}
