/*
 * Runs the home map screen. It builds map pins for the party invites stored for the next seven
 * days, delivers new mail on a timer, and plays the flow that opens mail and turns each accepted
 * invite into a pin. Start unloads character audio, delivers mail, places today's train and loads
 * the mail list. Init cleans the invites, creates the pins, chooses a tutorial or the welcome
 * popup, and drops in the mail stack. StoredPins, MailInvites and OpenedInvites are the shared
 * state. MailInvites and OpenedInvites stay index-aligned and are used up from the front, one
 * entry per accepted invite. Most visuals are DOTween tweens keyed by their targets, so handlers
 * kill a target's tweens before starting new ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;

/// <summary>
/// Reached through the static instance property. Pins, mail, invites and popups all hang off the
/// transforms and prefabs assigned to the public fields below.
/// </summary>
public class HomeUIManager : UIManager
{
	/// <summary>
	/// Running suffix for party pin names, so each party pin gets a distinct "Pin-Party-N" name.
	/// CloseAllPins finds party pins by the shared "Pin-Party" part.
	/// </summary>
	private int PinNumber = 1;
	/// <summary>
	/// Holds whichever popup ShowGeneralPopup or ShowPopup created last. ClosePopup and the
	/// CancelButton case of HandleClick act on this field.
	/// </summary>
	private GameObject Popup;
	public GameObject PopupGeneralPrefab;
	public GameObject PopupConfirmPrefab;
	public tk2dUIItem MultiPin;
	/// <summary>
	/// Guards OpenMultiPin and CloseMultiPin, so a repeated call does not restart the fan-out or
	/// fold animation.
	/// </summary>
	private bool multipinOpen = false;
	public Transform Pins;
	public GameObject PinPartyPrefab;
	public GameObject PinGeneralPrefab;
	public GameObject PinGeneralMultiPrefab;
	public MapZoom WorldMap;
	/// <summary>
	/// Every pin created this session, in creation order: party pins, general pins and multi-pin
	/// children. UpdateMultiPin counts from this list and CloseAllPins walks it.
	/// </summary>
	private List<Transform> StoredPins;
	public GameObject Invite;
	public GameObject Spark;
	public ParticleSystem[] Confettis;
	public tk2dSlicedSprite Fade;
	/// <summary>
	/// Base duration in seconds for the invite animations. The fly-to-map step uses 1.5 times this
	/// value (0.75 s) and MoveInvites waits twice this value (1 s).
	/// </summary>
	float baseAnimTime = 0.5f;
	public Transform Goodies;
	private Sequence goodiesSeq; //Sequence object for the shake animation
	private Vector3 goodiesHome; //Stores the local position of Goodies
	public Transform Mail; //Mail gameobject
	public Transform Invites; //Where to parent the invites to
	public Transform Photos; //Transform of Photos button
	private List<InviteData> MailInvites; //Potential invites	
	private List<Transform> OpenedInvites; //List of invites currently opened
	private Vector3[] mailHomePos; //Stores the HomePositions of the Mail
	private int currMail; //Stores the current state of the visuals of mail
	public GameObject InputBlocker;
	/// <summary>
	/// Counts down the empty mail taps between spike_06 reminders. It starts at 0, so the first
	/// empty tap already shows the reminder.
	/// </summary>
	private int TutorialReminder;
	private int TutorialReminderMax = 5;
	/// <summary>
	/// Seconds since the pointer was last held down. Update advances it.
	/// </summary>
	private float TutorialIdle;
	/// <summary>
	/// Set once an idle hint has fired, so only one hint plays per idle stretch.
	/// </summary>
	private bool PlayedIdle;
	
	private static HomeUIManager _instance;
	public static HomeUIManager instance { get { return _instance; } }
	
	/// <summary>
	/// The singleton is assigned before base.Awake runs, so it is already set during that call.
	/// </summary>
	protected override void Awake ()
	{
		_instance = this;
		base.Awake ();
	}
	
	protected override void Start ()
	{		
		// Releases the Common sound banks and the SFX and voice-over of every major and minor
		// character before the home screen sets up.
		UnloadSounds();
		ResetParty();
		SetupTrainPin();
		// Must run before SetupMail, which builds MailInvites from the stored mail list that
		// ReceiveMail may have just added to.
		ReceiveMail();
		// Stores Goodies' home position, which DrawAttentionGoodies resets to, so it has to come
		// first.
		SetupGoodies();
		SetupMail();
		SetupPhotos();
		
		// The goodies shake only plays when the save flag asks for it.
		if(SaveManager.GetGoodiesShake()){
			DrawAttentionGoodies();
		}
		
		base.Start ();
	}
	
	protected override void Init ()
	{
		// Invites are cleaned before SetupPins reads them for the next seven days.
		SetupInvites();
		SetupPins();
		// SetupPins has already called UpdateMultiPin once per created pin. SetupMultiPin turns
		// the collider off again, so the UpdateMultiPin(true) that follows treats the multi pin as
		// hidden and runs the appear animation whenever later season-1 pins exist.
		SetupMultiPin();
		
		// firstUpdate writes the counter text at once instead of waiting for the delayed pulse.
		UpdateMultiPin( true );
		
		// Becomes true only when the welcome popup opens. The mail stack drop is then deferred
		// until that popup closes in DestroyObject.
		bool showWelcome = false;
		// Today's short date string is the key SaveManager uses for today's invite.
		string tempDate = System.DateTime.Now.ToShortDateString();

		//Check Tutorial First
		if(!TutorialManager.instance.CallTutorial("spike_01", true, false, false))
		{
			//Show Unreceived Invites/Mail
			if( int.Parse(SaveManager.GetInvite(tempDate)[1])>0 || int.Parse(SaveManager.GetInvite_Season2(DateTime.Now.ToShortDateString())[1])>0 ){
				// Reached when today's invite in either season has a star count above 0. spike_34
				// is tried only when the spike_21 call returns false.
				if(!TutorialManager.instance.CallTutorial("spike_21", true, false, false)){
					TutorialManager.instance.CallTutorial("spike_34", true, false, false);
				}
			}else{
				// First home visit since MainController's flag was last cleared. The welcome popup
				// shows once per save, guarded by the revisit flag; later first visits get
				// spike_02 instead.
				if(!MainController.instance.didVisitHome){
					MainController.instance.didVisitHome = true;
					if(!SaveManager.GetRevisitMessage()){
						SaveManager.SetRevisitMessage(true);
						ShowGeneralPopup();
						showWelcome = true;
					} else {
						TutorialManager.instance.CallTutorial("spike_02", false, false, false);
					}
				}
			}
		} else {
			// When the spike_01 call returns true, the revisit flag is set anyway, so the welcome
			// popup is skipped on later visits.
			SaveManager.SetRevisitMessage(true);
		}

		if(!showWelcome){
			UpdateMail( MailInvites.Count );
		}
		
		base.Init ();
	}
	
	/// <summary>
	/// In the editor, draws 25-unit cubes at each child of the Season1 anchors in red and of the
	/// Season2 anchors in green, so the pin spots are visible in the scene view.
	/// </summary>
	void OnDrawGizmos()
	{ 
		foreach(Transform g in Pins.Find("Season1"))
		{
			Gizmos.color = Color.red;
			Gizmos.DrawCube(g.position, Vector3.one * 25);
		}
		
		foreach(Transform g in Pins.Find("Season2"))
		{
			Gizmos.color = Color.green;
			Gizmos.DrawCube(g.position, Vector3.one * 25);
		}
	}
	
	#region Popups
	
	/// <summary>
	/// Closing the welcome popup, named GeneralPopup, is where the mail stack drops in when Init
	/// deferred it. Other popups are just destroyed.
	/// </summary>
	private void DestroyObject(GameObject obj)
	{
		if(obj.name == "GeneralPopup"){
			UpdateMail( MailInvites.Count );
		}
		Destroy(obj);
	}

	private void ShowGeneralPopup()
	{
		SoundManager.PlaySound("sfx2_help_appear_1");
		// The background starts at scale 0 and pops to 1 with OutBack, while the root sliced
		// sprite fades to 0.75 alpha over 0.5 s.
		Popup = Instantiate(PopupGeneralPrefab) as GameObject;
		Popup.name = "GeneralPopup";
		Popup.transform.parent = this.transform;
		Popup.transform.position = new Vector3(0,0,-50);
		Popup.transform.Find("BG").localScale = Vector3.zero;
		tk2dSlicedSprite fade = Popup.GetComponent<tk2dSlicedSprite>();
		
		RestoreButton(Popup.transform.Find("BG").Find("CancelButton").GetComponent<tk2dUIItem>());
	
		DOTween.ToAlpha(()=> fade.color, x=> fade.color = x, 0.75f, 0.5f)
			.SetEase(Ease.OutQuad);	
		
		Popup.transform.Find("BG").DOScale(Vector3.one,0.5f)
			.SetEase(Ease.OutBack);
	}

	/// <summary>
	/// Builds the popup the same way as ShowGeneralPopup, but adds localized pullout_01 text and
	/// both Accept and Cancel buttons. The AcceptButton case in HandleClick does nothing.
	/// </summary>
	private void ShowPopup ()
	{
		SoundManager.PlaySound("sfx9_general_tap");
		Popup = Instantiate(PopupConfirmPrefab) as GameObject;
		Popup.name = "Popup";
		Popup.transform.parent = this.transform;
		Popup.transform.position = new Vector3(0,0,-50);
		Popup.transform.Find("BG").localScale = Vector3.zero;
		tk2dTextMesh txtMesh = Popup.transform.Find("BG").Find("Text").GetComponent<tk2dTextMesh>();
		SaveManager.SetLocalizedString("data", "pullout_01", txtMesh);
		tk2dSlicedSprite fade = Popup.GetComponent<tk2dSlicedSprite>();
		
		RestoreButton(Popup.transform.Find("BG").Find("AcceptButton").GetComponent<tk2dUIItem>());
		RestoreButton(Popup.transform.Find("BG").Find("CancelButton").GetComponent<tk2dUIItem>());
	
		DOTween.ToAlpha(()=> fade.color, x=> fade.color = x, 0.75f, 0.5f)
			.SetEase(Ease.OutQuad);	
		
		Popup.transform.Find("BG").DOScale(Vector3.one,0.5f)
			.SetEase(Ease.OutBack);
	}
	
	/// <summary>
	/// Reverses the open animation. The popup is destroyed only when the background has shrunk to
	/// zero, so the 0.5 s fade and scale finish first.
	/// </summary>
	private void ClosePopup ()
	{
		tk2dSlicedSprite fade = Popup.GetComponent<tk2dSlicedSprite>();
		
		DOTween.ToAlpha(()=> fade.color, x=> fade.color = x, 0, 0.5f)
			.SetEase(Ease.OutQuad);	
		
		Popup.transform.Find("BG").DOScale(Vector3.zero,0.5f)
			.SetEase(Ease.InBack)
			.OnComplete(()=>{
				DestroyObject(Popup);
			});
	}
	
	#endregion
	
	#region Photos
	
	private void SetupPhotos()
	{
        // Wiggles the photos button: 0.25 s to -3°, 0.5 s to +3°, 0.5 s to -3° and 0.5 s back to
        // 0, then a 5 s pause. That makes a 6.75 s cycle that repeats forever.
        float val = 3;
        
        Sequence seq = DOTween.Sequence();
        
        seq.Append(Photos.DOLocalRotate(new Vector3(0,0,-val), 0.25f, RotateMode.Fast).SetEase(Ease.InOutQuad));
        seq.Append(Photos.DOLocalRotate(new Vector3(0,0,val), 0.5f, RotateMode.Fast).SetEase(Ease.InOutQuad));
        seq.Append(Photos.DOLocalRotate(new Vector3(0,0,-val), 0.5f, RotateMode.Fast).SetEase(Ease.InOutQuad));
        seq.Append(Photos.DOLocalRotate(new Vector3(0,0,0), 0.5f, RotateMode.Fast).SetEase(Ease.InOutQuad));
        seq.AppendInterval(5);
        seq.SetLoops(-1, LoopType.Restart);
        
        seq.Play();
	}
	#endregion
	
	/// <summary>
	/// Shows only the train for today and moves the season-2 Common anchor onto it, so a season-2
	/// Common pin created later sits on that train.
	/// </summary>
	private void SetupTrainPin()
	{
		//Determine which train to enable/display
		int dayIndex = 0;
		DateTime GetDate = DateTime.Now;
		// DayOfWeek.ToString gives the English enum name whatever the culture, so the upper-case
		// case labels always match.
		string dayOfWeek = GetDate.DayOfWeek.ToString().ToUpper();
		// Monday to Thursday map to 0 to 3 and Friday to Sunday to 0 to 2, so only indices 0 to 3
		// occur. Example: Saturday gives 1, so Trains[1] is shown.
		switch(dayOfWeek){
			case "MONDAY":
				dayIndex = 0;
				break;
			case "TUESDAY":
				dayIndex = 1;
				break;
			case "WEDNESDAY":
				dayIndex = 2;
				break;
			case "THURSDAY":
				dayIndex = 3;
				break;
			case "FRIDAY":
				dayIndex = 0;
				break;
			case "SATURDAY":
				dayIndex = 1;
				break;
			case "SUNDAY":
				dayIndex = 2;
				break;
			default:
				break;
		}
		
		for(int i = 0; i<WorldMap.Trains.Length; i++){
			if(dayIndex == i){
				WorldMap.Trains[i].gameObject.SetActive(true);
			} else {
				WorldMap.Trains[i].gameObject.SetActive(false);
			}
		}
		
		Transform t = Pins.Find("Season2/Common");
		Vector3 tpos = WorldMap.Trains[dayIndex].localPosition;
		// The anchor takes the train's x and y but keeps its own z.
		t.localPosition = new Vector3(tpos.x, tpos.y, t.localPosition.z);
	}
	
	#region Pin Creation
	
	/// <summary>
	/// For day offsets 0 to 6 from today, reads each season's invite by short date. Element 0 is
	/// the host character, where empty means no invite, and element 1 is the star count.
	/// </summary>
	void SetupPins ()
	{
		//Create Pins based on Saved Data
		StoredPins = new List<Transform>();		
		for(int i = 0; i<7; i++)
		{
			DateTime GetDate = DateTime.Now;
			string tempDate = GetDate.AddDays(i).ToShortDateString();
			string[] tempInvite;
			int tempStars;
			
			//Pin Creation For Season 1
			tempInvite = SaveManager.GetInvite(tempDate);
			tempStars = int.Parse(tempInvite[1]);
			if(!string.IsNullOrEmpty(tempInvite[0]))
			{
				// Today's invite becomes a party pin and the map zooms to it. When both seasons
				// have one today, the season-2 zoom is issued last.
				if(i == 0)
				{
					Vector3 posCreateParty = CreatePartyPin(1, i, tempInvite[0], tempStars);
					WorldMap.ZoomToPointSmooth( posCreateParty , 1.5f);
				}
				else
				{
					CreateGeneralPin(1, i, tempInvite[0], tempStars);
				}
			}
			
			//Pin Creation For Season 2
			tempInvite = SaveManager.GetInvite_Season2(tempDate);
			tempStars = int.Parse(tempInvite[1]);
			if(!string.IsNullOrEmpty(tempInvite[0]))
			{
				if(i == 0)
				{
					Vector3 posCreateParty = CreatePartyPin(2, i, tempInvite[0], tempStars);
					WorldMap.ZoomToPointSmooth( posCreateParty, 1.5f);
				}
				else
				{
					CreateGeneralPin(2, i, tempInvite[0], tempStars);
				}
			}
		}
	}

	/// <summary>
	/// Season-1 invites are not placed on the map. They become multi-pin children, and the returned
	/// position is the Season1 Later anchor. Season-2 pins go to the anchor named after the
	/// character, start with a zero-width pullout and hidden text, and pop in. HandleGeneralPinDown
	/// opens them later.
	/// </summary>
	Vector3 CreateGeneralPin(int season, int day, string character, int stars)
	{
		if(season == 1)
		{
			return CreateMultiPinChild(season, day, character, stars);
		}

		Vector3 pos = Pins.Find("Season" + season + "/" + character).localPosition;
		float ArrowSize = 0.4f;
		float ShadowSize = 0.5f;
		
		GameObject pin = Instantiate(PinGeneralPrefab) as GameObject;
		pin.name = "Pin-General";
		pin.transform.parent = Pins;
		pin.transform.localPosition = pos;
		pin.transform.localScale = Vector3.one;
		StoredPins.Add(pin.transform);
		
		StoredPinData spd = pin.GetComponent<StoredPinData>();
		spd.Data = new PinData(season, character, day);
		
		// The pullout opens right, except for season-2 Rarity. The unused side is deactivated, and
		// later lookups by "Pullout" plus the direction find the visible one.
		spd.PulloutDirection = "Right";
		if(season == 2 && character == "Rarity")
		{
			spd.PulloutDirection = "Left";
		}
		// Fallback color when CharacterBGColors has no entry for the character. Its alpha is set
		// to 0, so the pullout text stays invisible until the pin is opened.
		Color bgColor = new Color(102f/255f,41f/255f,140f/255f,1f);
		if(SaveManager.CharacterBGColors.ContainsKey(character))
		{
			bgColor = SaveManager.CharacterBGColors[character];
		}
		bgColor.a = 0;
		
		if(spd.PulloutDirection == "Right")
		{
			pin.transform.Find("Arrow").Find("PulloutLeft").gameObject.SetActive(false);
		}
		if(spd.PulloutDirection == "Left")
		{
			pin.transform.Find("Arrow").Find("PulloutRight").gameObject.SetActive(false);
		}

		tk2dSlicedSprite pullout = pin.transform.Find("Arrow").Find("Pullout" + spd.PulloutDirection).GetComponent<tk2dSlicedSprite>();
		pullout.dimensions = new Vector2(0, pullout.dimensions.y);
		tk2dTextMesh pulloutTextAway = pullout.transform.Find("DaysAwayText").GetComponent<tk2dTextMesh>();
		tk2dTextMesh pulloutTextDay = pullout.transform.Find("DayText").GetComponent<tk2dTextMesh>();
		pulloutTextAway.color = bgColor;
		pulloutTextDay.color = bgColor;
		
		// Both texts are built from the offset: the localized days-away phrase and the weekday
		// name of today plus day.
		string nString = FindDaysAway(day);
		string dString = FindDay(day);
		
		SaveManager.SetLocalizedText(nString, pulloutTextAway);
		SaveManager.SetLocalizedText(dString, pulloutTextDay);
		
		tk2dSpriteFromTexture icon = pin.transform.Find("Arrow").Find("Icon").GetComponent<tk2dSpriteFromTexture>();
		// Loads the character's Sticker texture from Resources. ForceBuild comes after the
		// texture, anchor and pixelsPerMeter are set, so the sprite is rebuilt with them.
		icon.texture = Resources.Load( "Images/Ponies/" + character + "/Sticker" ) as Texture;
		icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		icon.spriteCollectionSize.pixelsPerMeter = 1;
		icon.ForceBuild();
		
		Transform shadow = pin.transform.Find("Shadow");
		Transform pinArrow = pin.transform.Find("Arrow");
		shadow.localScale = Vector3.zero;
		pinArrow.localScale = Vector3.zero;
		
		// Season-2 Common pins sit on the train anchor that SetupTrainPin moved, and their shadow
		// renderer is turned off.
		if(season == 2 && character == "Common")
		{
			shadow.renderer.enabled = false;
		}

		shadow.DOScale(Vector3.one * ShadowSize, 0.5f)
			.SetEase(Ease.OutBack);	
		
		pinArrow.DOScale(Vector3.one * ArrowSize, 0.5f)
			.SetEase(Ease.OutBack)
			.SetDelay(0.25f);
			
		// The arrow rises 25 units and comes back once (two yoyo loops). Party pins bob forever
		// instead.
		pinArrow.DOLocalMoveY(25,0.5f)
			.SetEase(Ease.OutCubic)
			.SetDelay(0.25f)
			.SetLoops(2, LoopType.Yoyo);
		
		// Clicks arrive on the Icon, so the handler climbs Icon to Arrow to the pin root.
		pin.transform.Find("Arrow").Find("Icon").GetComponent<tk2dUIItem>().OnClickUIItem += HandleGeneralPinDown;
		
		// Refreshes the multi-pin counter after each new pin. During SetupPins this runs once per
		// pin.
		UpdateMultiPin();
		return pos;
	}
	
	/// <summary>
	/// The child is parented under MultiPin/Childs at scale 0 and z -1, so it stays hidden until
	/// OpenMultiPin scales it up. The returned Season Later anchor is where AddMapPin zooms and
	/// flies the invitation.
	/// </summary>
	Vector3 CreateMultiPinChild(int season, int day, string character, int stars)
	{
		Vector3 pos = Pins.Find("Season" + season + "/Later").localPosition;
		float ArrowSize = 0.55f;
		
		GameObject pin = Instantiate(PinGeneralMultiPrefab) as GameObject;
		pin.name = "Pin-General-Multi";
		pin.transform.parent = MultiPin.transform.Find("Childs");
		pin.transform.localPosition = new Vector3(0,0,-1);
		pin.transform.localScale = Vector3.zero;
		StoredPins.Add(pin.transform);

		StoredPinData spd = pin.GetComponent<StoredPinData>();
		spd.Data = new PinData(season, character, day);

		tk2dSpriteFromTexture icon = pin.transform.Find("Icon").GetComponent<tk2dSpriteFromTexture>();
		icon.texture = Resources.Load( "Images/Ponies/" + character + "/Sticker" ) as Texture;
		icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		icon.spriteCollectionSize.pixelsPerMeter = 1;
		icon.ForceBuild();
		// The icon sprite is scaled to 0.55 after the rebuild.
		icon.GetComponent<tk2dSprite>().scale = Vector3.one * ArrowSize;

		UpdateMultiPin();
		return pos;
	}
	
	/// <summary>
	/// Season 1 uses the Current anchor and season 2 the anchor named after the character. Any
	/// other season value leaves the position at zero. The pin itself is placed at z -3.
	/// </summary>
	Vector3 CreatePartyPin(int season, int day, string character, int stars)
	{
		Vector3 pos = Vector3.zero;
		if(season == 1)
		{
			pos = Pins.Find("Season" + season + "/Current").localPosition;
		}
		else if(season == 2)
		{
			pos = Pins.Find("Season" + season + "/" + character).localPosition;
		}
		
		float ArrowSize = 0.6f;
		float ShadowSize = 0.5f;
		
		GameObject pin = Instantiate(PinPartyPrefab) as GameObject;
		pin.name = "Pin-Party-" + PinNumber;
		pin.transform.parent = Pins;
		pin.transform.localPosition = new Vector3(pos.x, pos.y, -3);
		pin.transform.localScale = Vector3.one;
		StoredPins.Add(pin.transform);
		PinNumber++;
		
		StoredPinData spd = pin.GetComponent<StoredPinData>();
		spd.Data = new PinData(season, character, day);
		
		spd.PulloutDirection = "Right";
		// Season-1 party pins always pull out to the left. In season 2 only Rarity does.
		if(season == 1)
		{
			spd.PulloutDirection = "Left";
		}
		if(season == 2 && character == "Rarity")
		{
			spd.PulloutDirection = "Left";
		}

		if(spd.PulloutDirection == "Right")
		{
			pin.transform.Find("Arrow").Find("PulloutLeft").gameObject.SetActive(false);
		}
		if(spd.PulloutDirection == "Left")
		{
			pin.transform.Find("Arrow").Find("PulloutRight").gameObject.SetActive(false);
		}

		tk2dSlicedSprite pullout = pin.transform.Find("Arrow").Find("Pullout" + spd.PulloutDirection).GetComponent<tk2dSlicedSprite>();
		// The pullout starts at zero width, and the four location sprites are transparent until
		// HandlePartyPinDown fades them in.
		pullout.dimensions = new Vector2(0, pullout.dimensions.y);
		tk2dSprite landingSprite = pullout.transform.Find("Landing").GetComponent<tk2dSprite>();
		tk2dSprite tableSprite = pullout.transform.Find("Table").GetComponent<tk2dSprite>();
		tk2dSprite gameSprite = pullout.transform.Find("Game").GetComponent<tk2dSprite>();
		tk2dSprite photoSprite = pullout.transform.Find("Photo").GetComponent<tk2dSprite>();
		landingSprite.color = new Color(1,1,1,0);
		tableSprite.color = new Color(1,1,1,0);
		gameSprite.color = new Color(1,1,1,0);
		photoSprite.color = new Color(1,1,1,0);
		
		// Each visited party location, from the matching season's list, shows a checkmark sprite
		// instead of its default.
		if(season == 1)
		{
			List<string> tourOpened = SaveManager.Get_Party_LocationsVisited();
			if(tourOpened.Contains("Landing"))
			{
				landingSprite.SetSprite("Pin-Checkmark");
			}
			if(tourOpened.Contains("Table"))
			{
				tableSprite.SetSprite("Pin-Checkmark");
			}
			if(tourOpened.Contains("Game"))
			{
				gameSprite.SetSprite("Pin-Checkmark");
			}
			if(tourOpened.Contains("Photo"))
			{
				photoSprite.SetSprite("Pin-Checkmark");
			}
		}
		else if(season == 2)
		{
			List<string> tourOpened = SaveManager.Get_Party_LocationsVisited_Season2();
			if(tourOpened.Contains("Landing"))
			{
				landingSprite.SetSprite("Pin-Checkmark");
			}
			if(tourOpened.Contains("Table"))
			{
				tableSprite.SetSprite("Pin-Checkmark");
			}
			if(tourOpened.Contains("Game"))
			{
				gameSprite.SetSprite("Pin-Checkmark");
			}
			if(tourOpened.Contains("Photo"))
			{
				photoSprite.SetSprite("Pin-Checkmark");
			}
		}
		
		Transform colorIcon = pin.transform.Find("Arrow").Find("ColorIcon");
		tk2dSprite bgColor = colorIcon.GetComponent<tk2dSprite>();
		// Read without a fallback color, so the character is expected to have an entry in
		// CharacterBGColors.
		bgColor.color = SaveManager.CharacterBGColors[character];
		
		tk2dSpriteFromTexture icon = pin.transform.Find("Arrow").Find("Icon").GetComponent<tk2dSpriteFromTexture>();
		// Common hosts use the Thumbnail-Common texture and every other host uses Thumbnail.
		if(character == "Common"){
			icon.texture = Resources.Load( "Images/Ponies/" + character + "/Thumbnail-Common" ) as Texture;
		}
		else{
			icon.texture = Resources.Load( "Images/Ponies/" + character + "/Thumbnail" ) as Texture;
		}
		icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		icon.spriteCollectionSize.pixelsPerMeter = 1;
		icon.ForceBuild();
		
		Transform shadow = pin.transform.Find("Shadow");
		Transform pinArrow = pin.transform.Find("Arrow");
		shadow.localScale = Vector3.zero;
		pinArrow.localScale = Vector3.zero;
		
		if(season == 2 && character == "Common")
		{
			shadow.renderer.enabled = false;
		}

		shadow.DOScale(Vector3.one * ShadowSize, 0.5f)
			.SetEase(Ease.OutBack);	
		
		pinArrow.DOScale(Vector3.one * ArrowSize, 0.5f)
			.SetEase(Ease.OutBack)
			.SetDelay(0.25f);
		
		// The party arrow bobs forever until the pin is opened. ClosePinParty restarts the bob
		// after a close.
		pinArrow.DOLocalMoveY(25,0.5f)
			.SetEase(Ease.OutCubic)
			.SetDelay(0.25f)
			.SetLoops(-1, LoopType.Yoyo);
		
		pin.transform.Find("Arrow").Find("Icon").GetComponent<tk2dUIItem>().OnClickUIItem += HandlePartyPinDown;
		
		UpdateMultiPin();
		return pos;
	}
	
	/// <summary>
	/// ignored keeps the tapped pin open, and ignoredMulti keeps the multi pin fanned. Multi-pin
	/// children, named "Pin-General-Multi", match neither name test below, so only CloseMultiPin
	/// folds them.
	/// </summary>
	public void CloseAllPins(Transform ignored = null, bool ignoredMulti = false)
	{
		if(!ignoredMulti){
			CloseMultiPin();
		}

		foreach(Transform t in StoredPins)
		{
			if(ignored != null && t == ignored){
				continue;
			}

			// General pins need an exact name match. Party names carry a number, so they are
			// matched with Contains.
			if(t.name == "Pin-General")
			{
				ClosePinGeneral(t);
			}
			if(t.name.Contains("Pin-Party"))
			{
				ClosePinParty(t);
			}
		}
	}


	
	/// <summary>
	/// Marks the pin closed and reverses the open animation: the pullout shrinks to zero width with
	/// InBack, the location sprites fade out, the colored badge shrinks and the thumbnail fades
	/// back in. Each target's tweens are killed first so a half-played open cannot fight the close.
	/// Each new tween gets its target as its id, so the next Kill on that target finds it.
	/// </summary>
	void ClosePinParty(Transform t)
	{
		PinData pd = t.GetComponent<StoredPinData>().Data;
		// Remembers whether the pin was open. Only then is the bob restarted, because opening
		// killed it and settled the arrow at y 0.
		bool p = pd.PinOpen;
		pd.PinOpen = false;
		// The changed PinData is assigned back so the component holds PinOpen = false.
		t.GetComponent<StoredPinData>().Data = pd;

		tk2dSlicedSprite pullout = t.Find("Arrow").Find("Pullout" + t.GetComponent<StoredPinData>().PulloutDirection).GetComponent<tk2dSlicedSprite>();
		tk2dSprite landingSprite = pullout.transform.Find("Landing").GetComponent<tk2dSprite>();
		tk2dSprite tableSprite = pullout.transform.Find("Table").GetComponent<tk2dSprite>();
		tk2dSprite gameSprite = pullout.transform.Find("Game").GetComponent<tk2dSprite>();
		tk2dSprite photoSprite = pullout.transform.Find("Photo").GetComponent<tk2dSprite>();
		tk2dSprite icon = t.Find("Arrow").Find("Icon").GetComponent<tk2dSprite>();
		Transform bgColorIcon = t.Find("Arrow").Find("ColorIcon").Find("Icon");
		
		DOTween.Kill(pullout);
		DOTween.Kill(landingSprite);
		DOTween.Kill(tableSprite);
		DOTween.Kill(gameSprite);
		DOTween.Kill(photoSprite);

		DOTween.To(()=> pullout.dimensions, x=> pullout.dimensions = x, new Vector2(0, pullout.dimensions.y),0.5f)
			.SetEase(Ease.InBack)
			.SetId(pullout);
		
		//Opacity Fade
		//Landing
		DOTween.ToAlpha(()=> landingSprite.color, x=> landingSprite.color = x, 0,0.5f)
			.SetEase(Ease.OutCubic)
			.SetId(landingSprite);

		//Table
		DOTween.ToAlpha(()=> tableSprite.color, x=> tableSprite.color = x, 0,0.5f)
			.SetEase(Ease.OutCubic)
			.SetId(tableSprite);
		
		//Game
		DOTween.ToAlpha(()=> gameSprite.color, x=> gameSprite.color = x, 0,0.5f)
			.SetEase(Ease.OutCubic)
			.SetId(gameSprite);
		
		//Photo
		DOTween.ToAlpha(()=> photoSprite.color, x=> photoSprite.color = x, 0,0.5f)
			.SetEase(Ease.OutCubic)
			.SetId(photoSprite);

		//Scale Colored BGColor
		DOTween.Kill(bgColorIcon);
		bgColorIcon.DOScale(Vector3.zero,0.5f)
			.SetEase(Ease.InBack);

		DOTween.Kill(icon);
		DOTween.ToAlpha(()=> icon.color, x=> icon.color = x, 1,0.5f)
			.SetEase(Ease.OutCubic)
			.SetId(icon);

		//Animate In
		if(p){
			Transform arrow = t.Find("Arrow");
			DOTween.Kill(arrow);
			// The arrow is snapped to y 0 so the new bob starts from its base height.
			arrow.localPosition = new Vector3(arrow.localPosition.x, 0, arrow.localPosition.z);
			arrow.DOLocalMoveY(25,0.5f)
				.SetEase(Ease.OutCubic)
				.SetDelay(0.25f)
				.SetLoops(-1, LoopType.Yoyo);
		}
	}
	
	/// <summary>
	/// General pins keep no open flag, so this runs on closed pins too. Their tweens then head to
	/// values they already hold.
	/// </summary>
	void ClosePinGeneral(Transform t)
	{
		tk2dSlicedSprite pullout = t.Find("Arrow").Find("Pullout" + t.GetComponent<StoredPinData>().PulloutDirection).GetComponent<tk2dSlicedSprite>();
		tk2dTextMesh pulloutTextAway = pullout.transform.Find("DaysAwayText").GetComponent<tk2dTextMesh>();
		tk2dTextMesh pulloutTextDay = pullout.transform.Find("DayText").GetComponent<tk2dTextMesh>();
		
		DOTween.Kill(pullout);
		DOTween.Kill(pulloutTextAway);
		DOTween.Kill(pulloutTextDay);

		DOTween.To(()=> pullout.dimensions, x=> pullout.dimensions = x, new Vector2(0, pullout.dimensions.y),0.5f)
			.SetEase(Ease.InBack)
			.SetId(pullout);
		
		//Opacity Fade
		//Days Away
		DOTween.ToAlpha(()=> pulloutTextAway.color, x=> pulloutTextAway.color = x, 0,0.5f)
			.SetEase(Ease.OutCubic)
			.SetId(pulloutTextAway);

		//Day
		DOTween.ToAlpha(()=> pulloutTextDay.color, x=> pulloutTextDay.color = x, 0,0.5f)
			.SetEase(Ease.OutCubic)
			.SetId(pulloutTextDay);
	}
	
	void HandleGeneralPinDown(tk2dUIItem clickedItem)
	{
		// Clicked item is the Icon, so parent.parent is the pin root. That pin is excluded from
		// the close and becomes the zoom target.
		CloseAllPins(clickedItem.transform.parent.parent as Transform);
		WorldMap.ZoomToPointSmooth(clickedItem.transform.parent.parent.localPosition, 2f);

		tk2dSlicedSprite pullout = clickedItem.transform.parent.Find("Pullout" + ((clickedItem.transform.parent.parent as Transform).GetComponent<StoredPinData>()).PulloutDirection).GetComponent<tk2dSlicedSprite>();
		tk2dTextMesh pulloutTextAway = pullout.transform.Find("DaysAwayText").GetComponent<tk2dTextMesh>();
		UnityEngine.UI.Text pulloutTextCanvas1 = pulloutTextAway.transform.Find("Canvas").Find("Text").GetComponent<UnityEngine.UI.Text>();
		tk2dTextMesh pulloutTextDay = pullout.transform.Find("DayText").GetComponent<tk2dTextMesh>();
		UnityEngine.UI.Text pulloutTextCanvas2 = pulloutTextDay.transform.Find("Canvas").Find("Text").GetComponent<UnityEngine.UI.Text>();
		float charWidth;

		// Takes the wider of the two text widths plus 100 of padding. Example: widths of 180 and
		// 240 give 340. When the canvas text object is active, both UI Text preferred widths are
		// used instead.
		charWidth = pulloutTextAway.GetEstimatedMeshBoundsForString(pulloutTextAway.text).size.x + 100;
		if(pulloutTextDay.GetEstimatedMeshBoundsForString(pulloutTextDay.text).size.x + 100 > charWidth)
			charWidth = pulloutTextDay.GetEstimatedMeshBoundsForString(pulloutTextDay.text).size.x + 100;

		if(pulloutTextCanvas1.gameObject.activeSelf)
		{
			charWidth = pulloutTextCanvas1.preferredWidth + 100;

			if(pulloutTextCanvas2.preferredWidth + 100 > charWidth)
				charWidth = pulloutTextCanvas2.preferredWidth + 100;
		}
		
		DOTween.Kill(pullout);
		DOTween.Kill(pulloutTextAway);
		DOTween.Kill(pulloutTextDay);

		// Opens the pullout to the measured width with OutBack while both texts fade to full
		// alpha.
		DOTween.To(()=> pullout.dimensions, x=> pullout.dimensions = x, new Vector2(charWidth, pullout.dimensions.y),0.5f)
			.SetEase(Ease.OutBack)
			.SetId(pullout);
		
		//Opacity Fade
		//Days Away
		DOTween.ToAlpha(()=> pulloutTextAway.color, x=> pulloutTextAway.color = x, 1,0.5f)
			.SetEase(Ease.OutCubic)
			.SetId(pulloutTextAway);

		//Day
		DOTween.ToAlpha(()=> pulloutTextDay.color, x=> pulloutTextDay.color = x, 1,0.5f)
			.SetEase(Ease.OutCubic)
			.SetId(pulloutTextDay);
	}
	
	/// <summary>
	/// Works in two taps. The first tap opens the pullout, and a tap on an already open pin starts
	/// the party. CloseAllPins skips this pin, so its PinOpen value survives to be checked here.
	/// </summary>
	void HandlePartyPinDown(tk2dUIItem clickedItem)
	{
		CloseAllPins(clickedItem.transform.parent.parent as Transform);
		WorldMap.ZoomToPointSmooth(clickedItem.transform.parent.parent.localPosition, 2f);
		
		PinData pd = (clickedItem.transform.parent.parent as Transform).GetComponent<StoredPinData>().Data;
		if(pd.PinOpen)
		{
			MainController.instance.CalendarSeason = pd.Season;

			// A Common host is drawn from the season's minor list plus three extra
			// PrincessCelestia entries. Example: 5 names become 8 entries, so PrincessCelestia is
			// drawn at least 3 times in 8. The integer Random.Range excludes its upper bound, so
			// each index from 0 to Count-1 can be chosen.
			if(pd.Pony == "Common")
			{
				List<string> common = new List<string>();
				if(MainController.instance.CalendarSeason == 1)
				{
					common = new List<string>(SaveManager.MinorHostCharacters_Season1);
				}
				else if(MainController.instance.CalendarSeason == 2)
				{
					common = new List<string>(SaveManager.MinorAvailableCharacters);
				}
				common.Add("PrincessCelestia"); //Increase chances for a PrincessCelestia invite
				common.Add("PrincessCelestia");
				common.Add("PrincessCelestia");
				MainController.instance.CalendarHost = common[UnityEngine.Random.Range(0, common.Count)];
			}
			else
			{
				MainController.instance.CalendarHost = pd.Pony;
			}

			SoundManager.PlaySound("sfx9_general_tap");
			// AcceptedInvite reads CalendarSeason and CalendarHost, so it has to follow their
			// assignment.
			AcceptedInvite();
			// Join mode leads to the Scan scene. The party cannon in HandleCannonAnimationComplete
			// uses Host mode instead.
			MainController.instance.scanMode = MainController.ScanMode.Join;
			MainController.instance.FadeOutToScene("Scan");
		}
		else
		{
			// The spike_31 tutorial is started 0.1 s later through a coroutine.
			StartCoroutine(DelayedTutorialPin());
			pd.PinOpen = true;

			tk2dSlicedSprite pullout = clickedItem.transform.parent.Find("Pullout" + ((clickedItem.transform.parent.parent as Transform).GetComponent<StoredPinData>()).PulloutDirection).GetComponent<tk2dSlicedSprite>();
			tk2dSprite landingSprite = pullout.transform.Find("Landing").GetComponent<tk2dSprite>();
			tk2dSprite tableSprite = pullout.transform.Find("Table").GetComponent<tk2dSprite>();
			tk2dSprite gameSprite = pullout.transform.Find("Game").GetComponent<tk2dSprite>();
			tk2dSprite photoSprite = pullout.transform.Find("Photo").GetComponent<tk2dSprite>();
			tk2dSprite icon = clickedItem.transform.parent.Find("Icon").GetComponent<tk2dSprite>();
			Transform bgColorIcon = clickedItem.transform.parent.Find("ColorIcon").Find("Icon");
			
			DOTween.Kill(pullout);
			DOTween.Kill(landingSprite);
			DOTween.Kill(tableSprite);
			DOTween.Kill(gameSprite);
			DOTween.Kill(photoSprite);
			
			// Party pullouts open to a fixed width of 450 and are not measured from text.
			DOTween.To(()=> pullout.dimensions, x=> pullout.dimensions = x, new Vector2(450, pullout.dimensions.y),0.5f)
				.SetEase(Ease.OutBack)
				.SetId(pullout);
			
			//Opacity Fade
			//Landing
			DOTween.ToAlpha(()=> landingSprite.color, x=> landingSprite.color = x, 1,0.5f)
				.SetEase(Ease.OutCubic)
				.SetId(landingSprite);

			//Table
			DOTween.ToAlpha(()=> tableSprite.color, x=> tableSprite.color = x, 1,0.5f)
				.SetEase(Ease.OutCubic)
				.SetId(tableSprite);
			
			//Game
			DOTween.ToAlpha(()=> gameSprite.color, x=> gameSprite.color = x, 1,0.5f)
				.SetEase(Ease.OutCubic)
				.SetId(gameSprite);
			
			//Photo
			DOTween.ToAlpha(()=> photoSprite.color, x=> photoSprite.color = x, 1,0.5f)
				.SetEase(Ease.OutCubic)
				.SetId(photoSprite);

			DOTween.Kill(bgColorIcon);
			bgColorIcon.localScale = Vector3.zero;
			bgColorIcon.DOScale(Vector3.one, 0.5f)
				.SetEase(Ease.OutBack)
				.SetDelay(0.25f);

			DOTween.Kill(icon);
			DOTween.ToAlpha(()=> icon.color, x=> icon.color = x, 0,0.5f)
				.SetEase(Ease.OutCubic)
				.SetId(icon);			
			
			// The Arrow is clickedItem's parent. Its bob is killed, and it settles at y 0 over
			// 0.25 s while the pin stays open.
			Transform arrow = clickedItem.transform.parent as Transform;
			DOTween.Kill(arrow);
			arrow.DOLocalMoveY(0,0.25f)
						.SetEase(Ease.OutCubic);
		}
		(clickedItem.transform.parent.parent as Transform).GetComponent<StoredPinData>().Data = pd;
	}

	private IEnumerator DelayedTutorialPin(){
		yield return new WaitForSeconds(0.1f);
		TutorialManager.instance.CallTutorial("spike_31", true, false, false);
	}
	
	#endregion
	
	#region MainController Options
	
	/// <summary>
	/// Clears DidSeeIntro each time the home screen starts.
	/// </summary>
	void ResetParty()
	{
		MainController.instance.DidSeeIntro = false;
	}
	
	#endregion
	
	#region Multipin Stuff
	
	void SetupMultiPin()
	{
		// The collider's enabled state doubles as the multi pin's shown flag in UpdateMultiPin.
		MultiPin.collider.enabled = false;
		MultiPin.OnClickUIItem += HandleMultiPinClick;
	}
	
	/// <summary>
	/// Counts the season-1 pins whose day offset falls after today, which in effect means every
	/// multi-pin child. Example: children on days 2 and 5 plus a season-1 party pin today give 2.
	/// </summary>
	void UpdateMultiPin(bool firstUpdate = false)
	{
		//Count how many stored pins are not on the current date
		int count = 0;
		foreach(Transform t in StoredPins)
		{
			PinData pd = t.GetComponent<StoredPinData>().Data;
			if(pd.Season == 1)
			{
				DateTime GetDate = DateTime.Now;
				DateTime tempDate = GetDate.AddDays(pd.Day);
				if(tempDate.ToShortDateString() != DateTime.Now.ToShortDateString()){
					count++;
				}
			}
		}
		
		tk2dTextMesh counterText = MultiPin.transform.Find("Arrow").Find("Counter").Find("CounterText").GetComponent<tk2dTextMesh>();
		// There are three cases. A hidden pin with count above 0 is enabled, animated in and given
		// the text. A shown pin whose count changed pulses its counter. A count of 0 hides the pin
		// and shows "-".
		if(count > 0)
		{
			if(!MultiPin.collider.enabled)
			{
				MultiPin.collider.enabled = true;
				AnimateInMultiPin();
				counterText.text = count.ToString();
			}
			else
			{
				Transform counter = MultiPin.transform.Find("Arrow").Find("Counter");
				if(counterText.text != count.ToString())
				{
					if(firstUpdate)
						counterText.text = count.ToString();

					DOTween.Kill(counter);
					// The counter grows to 1.4 and back after a 0.6 s delay. The text is swapped
					// when the pulse starts, or at once on the first update.
					counter.DOScale(Vector3.one * 1.4f,0.25f)
						.SetEase(Ease.OutCubic)
						.SetLoops(2, LoopType.Yoyo)
						.SetDelay(0.6f)
						.OnStart(()=>{
							// The lambda captures this call's count, so the text matches the count
							// at the time of the call.
							UpdateCounterText(count.ToString());
						});
				}
			}
		}
		else
		{
			if(MultiPin.collider.enabled)
			{
				MultiPin.collider.enabled = false;
				AnimateOutMultiPin();
			}
			counterText.text = "-";
		}
	}
	
	void UpdateCounterText(string value)
	{
		tk2dTextMesh counterText = MultiPin.transform.Find("Arrow").Find("Counter").Find("CounterText").GetComponent<tk2dTextMesh>();
		counterText.text = value;
	}
	
	void HandleMultiPinClick (tk2dUIItem clickedItem)
	{
		// ignoredMulti keeps the multi pin from folding before it opens. The zoom aims 250 units
		// right of it, toward the children that fan out to the right.
		CloseAllPins(null, true);
		WorldMap.ZoomToPointSmooth(clickedItem.transform.localPosition + Vector3.right*250, 2f);
		OpenMultiPin();
	}
	
	/// <summary>
	/// Fans the children out in ascending Day order. Children with equal Day keep the order in
	/// which GetComponentsInChildren returned them.
	/// </summary>
	void OpenMultiPin()
	{
		if(multipinOpen)
			return;
		
		multipinOpen = true;
		Transform counter = MultiPin.transform.Find("Arrow").Find("Counter");
		
		List<Transform> orderedChildren = new List<Transform>();
		// Passing true includes inactive children.
		List<StoredPinData> spdChildren = MultiPin.transform.Find("Childs").GetComponentsInChildren<StoredPinData>(true).ToList();
		while(spdChildren.Count > 0)
		{
			StoredPinData lowestSPD = null;
			float lowestDay = Mathf.Infinity;
			foreach(StoredPinData spd in spdChildren)
			{
				if(spd.Data.Day < lowestDay)
				{
					lowestDay = spd.Data.Day;
					lowestSPD = spd;
				}
			}
			// Each child in order gets z 0.1 times its rank. Example: days 4, 2 and 6 are ordered
			// 2, 4, 6 at z 0, 0.1 and 0.2.
			lowestSPD.transform.localPosition = new Vector3(0, 0, 0.1f * orderedChildren.Count);
			orderedChildren.Add(lowestSPD.transform);
			spdChildren.Remove(lowestSPD);
		}
		
		DOTween.Kill(counter);
		counter.DOScale(Vector3.zero,0.25f)
			.SetEase(Ease.InBack);		

		// Continuing the example: x positions 0, 100 and 200; scale delays 0.25, 0.35 and 0.45 s;
		// move delays 0.25, 0.30 and 0.35 s.
		for(int i = 0; i < orderedChildren.Count; i++)
		{
			Transform t = orderedChildren[i];
			
			DOTween.Kill(t);
			t.DOScale(Vector3.one,0.25f)
				.SetEase(Ease.OutBack)
				.SetDelay( 0.25f + 0.1f*i );
			
			t.DOLocalMoveX(100 * i,0.25f)
				.SetEase(Ease.OutBack)
				.SetDelay( 0.25f + 0.05f*i );
		}
	}
	
	/// <summary>
	/// Folds the children in hierarchy order rather than day order. Each child goes back to x 0 and
	/// scale 0 with a 0.05 s stagger, and the counter returns after 0.25 s.
	/// </summary>
	void CloseMultiPin()
	{
		if(!multipinOpen)
			return;
		
		multipinOpen = false;
		Transform counter = MultiPin.transform.Find("Arrow").Find("Counter");
		
		DOTween.Kill(counter);
		counter.DOScale(Vector3.one,0.25f)
			.SetEase(Ease.OutBack)
			.SetDelay(0.25f);

		List<StoredPinData> spdChildren = MultiPin.transform.Find("Childs").GetComponentsInChildren<StoredPinData>(true).ToList();
		for(int i = 0; i < spdChildren.Count; i++)
		{
			Transform t = spdChildren[i].transform;

			DOTween.Kill(t);
			t.DOScale(Vector3.zero,0.25f)
				.SetEase(Ease.InBack)
				.SetDelay( 0.05f*i );
			
			t.DOLocalMoveX(0, 0.25f)
				.SetEase(Ease.InBack)
				.SetDelay( 0.05f*i );
		}
	}
	
	/// <summary>
	/// Resets the shadow and arrow to zero, then grows the shadow to 0.8 at once and the arrow to
	/// 0.8 after 0.25 s.
	/// </summary>
	void AnimateInMultiPin()
	{
		float ArrowSize = 0.8f;
		float ShadowSize = 0.8f;
		
		Transform shadow = MultiPin.transform.Find("Shadow");
		Transform pinArrow = MultiPin.transform.Find("Arrow");
		shadow.localScale = Vector3.zero;
		pinArrow.localScale = Vector3.zero;
		
		DOTween.Kill(shadow);
		DOTween.Kill(pinArrow);
		shadow.DOScale(Vector3.one * ShadowSize, 0.5f)
			.SetEase(Ease.OutBack);	
		
		pinArrow.DOScale(Vector3.one * ArrowSize, 0.5f)
			.SetEase(Ease.OutBack)
			.SetDelay(0.25f);
	}
	
	/// <summary>
	/// Shrinks both the shadow and arrow to zero with InBack, after killing any running grow.
	/// </summary>
	void AnimateOutMultiPin()
	{
		Transform shadow = MultiPin.transform.Find("Shadow");
		Transform pinArrow = MultiPin.transform.Find("Arrow");
		
		DOTween.Kill(shadow);
		DOTween.Kill(pinArrow);
		shadow.DOScale(Vector3.zero, 0.5f)
			.SetEase(Ease.InBack);	
		
		pinArrow.DOScale(Vector3.zero, 0.5f)
			.SetEase(Ease.InBack);
	}
	
	#endregion
	
	#region Receiving Mail
	
	private void ReceiveMail()
	{
		bool wasCalledBefore = false;
		// If today's slot (offset 0) has neither mail nor an invite in a season, mail is given for
		// today in each such season. This branch does not force the timed delivery below.
		if( (!SaveManager.CheckMail(0) && !SaveManager.CheckInvite(0)) || (!SaveManager.CheckMail_Season2(0) && !SaveManager.CheckInvite_Season2(0)) )
		{
			if(!SaveManager.CheckMail(0) && !SaveManager.CheckInvite(0))
			{
				SaveManager.GiveMail(0);
			}
			if(!SaveManager.CheckMail_Season2(0) && !SaveManager.CheckInvite_Season2(0))
			{
				SaveManager.GiveMail_Season2(0);				
			}
		}
		else if(!SaveManager.GetFirstMailEarned())
		{
			// The first time through, the timed delivery below runs even when less than an hour
			// has passed, and the flag is set so this happens only once.
			SaveManager.SetFirstMailEarned(true);
			wasCalledBefore = true;
		}
		else if(MainController.instance.CanReceiveInvite)
		{
			// A pending CanReceiveInvite also forces one timed delivery, and the flag is used up
			// here.
			MainController.instance.CanReceiveInvite = false;
			wasCalledBefore = true;
		}
		
		float HoursUntilReceiveMail = 1;
		// Hours between now and the stored last delivery. Abs makes the direction irrelevant.
		// Example: a delivery 1.5 hours ago gives 1.5, which is at least 1, so mail is delivered.
		float HoursDiff = Mathf.Abs ((float) (DateTime.FromBinary (PlayerPrefsX.GetLong ("MailDeliveryDate")) - DateTime.Now).TotalHours);
		print("Hours Left Until Invites Received: " + (HoursUntilReceiveMail-HoursDiff).ToString("0.00"));
		if(HoursDiff >=  HoursUntilReceiveMail || wasCalledBefore)
		{
			List<int> EmptySlots = new List<int>();
			// A day offset from 0 to 6 counts as empty when at least one season has neither mail
			// nor an invite for it.
			for(int i = 0; i<7; i++)
			{
				if((!SaveManager.CheckMail(i) && !SaveManager.CheckInvite(i)) || (!SaveManager.CheckMail_Season2(i) && !SaveManager.CheckInvite_Season2(i)))
				{
					EmptySlots.Add(i);
				}
			}
	
			// The integer Random.Range excludes its upper bound, so this is 1, and each call
			// delivers at most one mail.
			int mailCount = UnityEngine.Random.Range(1,2);
			while(EmptySlots.Count > 0 && mailCount > 0)
			{
				int index = UnityEngine.Random.Range(0,EmptySlots.Count);
				mailCount--;
				// Season 2 is filled first. Since each slot in the list is empty in at least one
				// season, one of the two branches always runs.
				if(!SaveManager.CheckMail_Season2(EmptySlots[index]) && !SaveManager.CheckInvite_Season2(EmptySlots[index]))
				{
					SaveManager.GiveMail_Season2(EmptySlots[index]);
				}
				else if(!SaveManager.CheckMail(EmptySlots[index]) && !SaveManager.CheckInvite(EmptySlots[index]))
				{
					SaveManager.GiveMail(EmptySlots[index]);
				}
				EmptySlots.RemoveAt(index);
				// The delivery time is stored only when a mail was given, so the one-hour wait
				// counts from the last real delivery.
				PlayerPrefsX.SetLong("MailDeliveryDate", System.DateTime.Now.ToBinary ());
			}
		}
	}
	
	private void UnloadSounds()
	{
		SoundManager.UnloadSFX("Common");
		SoundManager.UnloadVoiceOver("Common");
		SoundManager.UnloadVoiceOver("Common2");

		foreach(string character in SaveManager.MajorAvailableCharacters)
		{
			SoundManager.UnloadSFX(character);
			SoundManager.UnloadVoiceOver(character);
		}
		foreach(string character in SaveManager.MinorAvailableCharacters)
		{
			SoundManager.UnloadSFX(character);
			SoundManager.UnloadVoiceOver(character);
		}
	}
	
	#endregion
	
	#region Mail
	/// <summary>
	/// Clean all invites.
	/// </summary>
	void SetupInvites()
	{
		// Runs in Init before SetupPins, so the pins are built from the cleaned data.
		SaveManager.CleanAllInvites();
		SaveManager.CleanAllInvites_Season2();
	}
	/// <summary>
	/// Records the home positions of Mail1 to Mail3 and makes them transparent, so UpdateMail can
	/// animate them in. It then builds MailInvites from the stored mail keys after cleaning the
	/// stored mail.
	/// </summary>
	void SetupMail()
	{
		mailHomePos = new Vector3[3];
		for(int i = 0; i <= 2; i++)
		{
			mailHomePos[i] = Mail.Find("Mail" + (i+1)).localPosition;
			Mail.Find("Mail" + (i+1)).GetComponent<tk2dSprite>().color = new Color(1,1,1,0);
		}
		
		SaveManager.CleanAllMail();
		SaveManager.CleanAllMail_Season2();
		
		MailInvites = new List<InviteData>();
		// Season-1 mail comes first in MailInvites and season-2 mail after it. GenerateInvites
		// shows them in this order and NextInvite takes them from the front.
		string[] tempMail = PlayerPrefsX.GetStringArray("Mail");
		foreach(string s in tempMail)
		{
			string[] invite = SaveManager.GetMail(s);
			if(!string.IsNullOrEmpty(invite[0]))
			{
				MailInvites.Add(new InviteData(1, invite[1], invite[2], invite[0]));
			}
		}
		string[] tempMail_Season2 = PlayerPrefsX.GetStringArray("MailS2");
		foreach(string s in tempMail_Season2)
		{
			string[] invite = SaveManager.GetMail(s);
			if(!string.IsNullOrEmpty(invite[0]))
			{
				MailInvites.Add(new InviteData(2, invite[1], invite[2], invite[0]));
			}
		}
	}

	/// <summary>
	/// Sends a "Party Attended" analytics event through Prime31 Localytics, carrying the season and
	/// host already set on MainController.
	/// </summary>
	private void AcceptedInvite()
	{
		Dictionary<string, string> dictParams = new Dictionary<string, string>();
		dictParams.Add("Season", MainController.instance.CalendarSeason.ToString());
		dictParams.Add("Pony", MainController.instance.CalendarHost);
		Prime31.Localytics.tagEventWithAttributes( "Party Attended" , dictParams );
	}
	#endregion

	protected override void HandleClick (tk2dUIItem clickedItem)
	{
		// Dispatches by the clicked object's name. Pin, envelope and accept clicks use their own
		// delegates instead.
		switch(clickedItem.name)
		{
		case "AcceptButton":
			break;
		case "CancelButton":
			// Each button is looked up before cleaning, because the welcome popup has only a
			// Cancel button.
			if(Popup.transform.Find("BG").Find("AcceptButton"))
				CleanButton(Popup.transform.Find("BG").Find("AcceptButton").GetComponent<tk2dUIItem>());
			if(Popup.transform.Find("BG").Find("CancelButton"))
				CleanButton(Popup.transform.Find("BG").Find("CancelButton").GetComponent<tk2dUIItem>());
			SoundManager.PlaySound("sfx9_general_tap");
			ClosePopup();

			break;
		case "MailButton":
            SoundManager.PlaySound("sfx9_general_tap");
			GenerateInvites();

			break;
		case "PhotosButton":
            SoundManager.PlaySound("sfx9_general_tap");
			MainController.instance.FadeOutToScene("Photo");

			break;
		case "PartyButton":
			// Hides the sparkle and turns on the input blocker before playing the cannon. The
			// animation trigger fires confetti and a sound, and completion opens the Scan scene in
			// Host mode.
			clickedItem.transform.Find("Sparkle").gameObject.SetActive(false);
			InputBlocker.SetActive(true);
			FateAnimator f = clickedItem.transform.Find("Cannon").GetComponent<FateAnimator>();
            f.Play("HomeBlast");
            f.AnimationCompleted += HandleCannonAnimationComplete;
			f.AnimationEventTriggered += HandleCannonAnimationTrigger;
			break;
		case "GoodiesButton":
			SoundManager.PlaySound("sfx9_general_tap");
			MainController.instance.FadeOutToScene("Goodies");
			
			break;
		case "ScanButton":
			SoundManager.PlaySound("sfx1_interface_button");
			MainController.instance.FadeOutToScene("PonyZappar");
			break;
		case "CreditsButton":
			SoundManager.PlaySound("sfx1_interface_button");
			MainController.instance.FadeOutToScene("Credits");
			break;
		}
	}
	
	private void HandleCannonAnimationComplete(FateAnimator animator, FateSequenceData sequence)
	{
		MainController.instance.scanMode = MainController.ScanMode.Host;
		MainController.instance.FadeOutToScene("Scan");
	}
	
	private void HandleCannonAnimationTrigger(FateAnimator animator, FateSequenceData sequence, FateTriggerData trigger)
	{
		SoundManager.PlaySound("sfx10_party_canon");
		// Both confetti systems are siblings of the cannon animator.
		animator.transform.parent.Find("Confetti1").GetComponent<ParticleSystem>().Play();
		animator.transform.parent.Find("Confetti2").GetComponent<ParticleSystem>().Play();
	}

	void Update ()
	{
		// Any frame with the primary mouse button held restarts the idle timer and re-arms the
		// hint.
		TutorialIdle += Time.deltaTime;
		if(Input.GetMouseButton(0)){
			TutorialIdle = 0;
			PlayedIdle = false;
		}
		
		// After 10 s idle, one hint plays. Pending mail gives spike_01 and otherwise pending
		// invites give spike_30, but only while the Fade overlay is inactive.
		if(TutorialIdle >= 10 && !PlayedIdle){
			PlayedIdle = true;
			if((SaveManager.GetTotalMail()>0 || SaveManager.GetTotalMail_Season2()>0) && !Fade.gameObject.activeSelf){
				TutorialManager.instance.CallTutorial("spike_01", false, true, true);
			} else if(SaveManager.GetTotalInvites()>0 || SaveManager.GetTotalInvites_Season2()>0){
				if(!Fade.gameObject.activeSelf){
					TutorialManager.instance.CallTutorial("spike_30", false, true, true);
				}
			}
		}
	}

	#region InviteMail
	/// <summary>
	/// Generates the invites.
	/// </summary>
	void GenerateInvites()
	{
		//If there is nothing to show, play an error sound and return back
		if(MailInvites.Count <= 0)
		{
			// The reminder countdown starts at 0, so spike_06 plays on the 1st empty tap, then
			// resets to 5 and plays again on the 6th, 11th, and so on.
			SoundManager.PlaySound("sfx5_invites_no");
			TutorialReminder--;
			if(TutorialReminder<=0){
				TutorialReminder = TutorialReminderMax;
				TutorialManager.instance.CallTutorial("spike_06", false, false, false);
			}
			return;
		}
		
		//Otherwise animate mail back down
		UpdateMail(0);
		
		//Close Open Pins
		CloseAllPins();
		
		//Fade to Show Opened Mail
		Fade.color = new Color(0,0,0,0);
		// Fade is set transparent before it is activated, so it always fades in from 0 to 0.75.
		Fade.gameObject.SetActive(true);
		DOTween.ToAlpha(()=> Fade.color, x=> Fade.color = x, 0.75f, baseAnimTime)
			.SetEase(Ease.OutQuad);
		
		// Rebuilt on each open, with the same order as MailInvites.
		OpenedInvites = new List<Transform>();
		
		//Stack invites from bottom going left
		for(int i = 0; i<MailInvites.Count; i++)
		{
			//Final Position
			float posX = 1750 * i;
			// Example with 3 invites: x of 0, 1750 and 3500 and z of -15, -10 and -5, so the first
			// invite has the lowest z.
			float posZ = MailInvites.Count * -5 + 5 * i;
			Vector3 GoTo = new Vector3(posX,100,posZ);
			
			OpenInvite(MailInvites[i],MailInvites.Count, i, GoTo);
		}
	}
	/// <summary>
	/// Opens up an invite.
	/// </summary>
	void OpenInvite(InviteData data, int amount, int num, Vector3 GoTo)
	{
		// this.Invite is the prefab field, and the local of the same name is the new instance.
		GameObject Invite = Instantiate(this.Invite) as GameObject;
		Invite.name = "Invite" + num;
		
		Invite.transform.parent = Invites.transform;
		Invite.transform.position = new Vector3(0,0,-32);
		Invite.GetComponent<StoredInviteData>().Data = data;
		OpenedInvites.Add(Invite.transform);
		
		Transform Invitation = Invite.transform.Find("Invitation");
		Transform Envelope = Invitation.Find("Envelope");
		
		tk2dUIItem AcceptButton = Invite.transform.Find("AcceptButton").GetComponent<tk2dUIItem>();
		tk2dTextMesh DaysAwayText = Invite.transform.Find("Text").GetComponent<tk2dTextMesh>();

		AcceptButton.gameObject.SetActive(false);
		DaysAwayText.gameObject.SetActive(false);
		
		// Each invitation starts small at (140, -600) and flies to its slot while scaling to 0.9.
		Vector3 startPos = new Vector3(140, -600, GoTo.z);
		Invitation.localPosition = startPos;
		Invitation.localScale = Vector3.zero;

		Sequence inviteAnimation = DOTween.Sequence();
		// Later invites leave sooner. Example with 3: invite 0 waits 0.3 s, invite 1 waits 0.2 s
		// and invite 2 waits 0.1 s.
		inviteAnimation.AppendInterval( 0.1f*amount - 0.1f*num);
		inviteAnimation.Append(Invitation.DOLocalMove( GoTo, baseAnimTime).SetEase(Ease.OutQuad).OnStart(PlayWoosh));
		inviteAnimation.Join(Invitation.DOScale( Vector3.one*0.9f, baseAnimTime).SetEase(Ease.OutQuad));
		inviteAnimation.Play();
		
		// Only the front invite wobbles and becomes clickable after it lands. Season 1 keeps its
		// envelope. Season 2 hides the envelope halves and shows the postcard at once.
		if(num == 0)
		{
			if(data.Season == 1){
				inviteAnimation.OnStart(()=>{
					RotateEnvelope(Invitation, 5);
				}).OnComplete(()=>{
					EnableEnvelopeBtn(Envelope, data, Invitation);
				});
			}
			else if(data.Season == 2){
				Envelope.Find("Top").gameObject.SetActive(false);
				Envelope.Find("Bottom").gameObject.SetActive(false);
				CreatePostcard(data, Invitation);
				inviteAnimation.OnStart(()=>{
					RotateEnvelope(Invitation, 2);
				}).OnComplete(()=>{
					EnablePostcardBtn(Envelope, data, Invitation);
				});
			}
		}
		else if(num == 1 && data.Season == 2)
		{
			// The second invite's season-2 postcard is built now, because MoveInvites only builds
			// postcards for the invite that reaches index 1.
			Envelope.Find("Top").gameObject.SetActive(false);
			Envelope.Find("Bottom").gameObject.SetActive(false);
			CreatePostcard(data, Invitation);

		}
	}
	
	private void PlayWoosh()
	{
		SoundManager.PlaySound("sfx8_invites_next");
	}
	
	void CreatePostcard(InviteData data, Transform Invitation)
	{
		// Scatters 25 sparkles at random inside x ±844 and y ±520 on the Postcard.
		for(int i = 0; i<25; i++){
			GameObject Spark = Instantiate(this.Spark) as GameObject;
			Spark.name = "Sparkle";
			Spark.transform.parent = Invitation.Find("Postcard");
			Spark.transform.localPosition = new Vector3( UnityEngine.Random.Range(-844, 844), UnityEngine.Random.Range(-520, 520), -1);
		}
		
		bool hasEvent = false;
		// Only major characters have their own invite card prefab; everyone else uses the Common
		// card. Season 2 loads from the Ponies_Season2 folder.
		foreach(string s in SaveManager.MajorAvailableCharacters)
		{
			if(s == data.Pony)
			{
				hasEvent = true;
				break;
			}
		}
		if(hasEvent)
		{
			string resource = "Images/Ponies/" + data.Pony + "/Invite";
			if(data.Season == 2)
			{
				resource = "Images/Ponies_Season2/" + data.Pony + "/Invite";
			}
			GameObject Card = Instantiate( Resources.Load(resource )) as GameObject;
			Card.name = "Card";
			Card.transform.parent = Invitation.Find("Postcard");
			Card.transform.localPosition = Vector3.zero;
			Card.transform.localScale = Vector3.one;
		}
		else
		{
			string resource = "Images/Ponies/Common/Invite";
			if(data.Season == 2)
			{
				resource = "Images/Ponies_Season2/Common/Invite";
			}
			GameObject Card = Instantiate( Resources.Load(resource )) as GameObject;
			Card.name = "Card";
			Card.transform.parent = Invitation.Find("Postcard");
			Card.transform.localPosition = Vector3.zero;
			Card.transform.localScale = Vector3.one;
		}

		// A season-2 postcard is shown front side up right away. A season-1 postcard stays hidden
		// until the envelope is torn open.
		if(data.Season == 2)
		{
			Invitation.Find("Postcard").Find("Card").Find("Invite-Front").gameObject.SetActive(true);
			Invitation.Find("Postcard").Find("Card").Find("Invite-Back").gameObject.SetActive(false);
			Invitation.Find("Postcard").gameObject.SetActive(true);
		}
		else
		{
			Invitation.Find("Postcard").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// For season 1 the postcard is only created here, once the envelope has landed, and the
	/// envelope becomes clickable.
	/// </summary>
	void EnableEnvelopeBtn(Transform Envelope, InviteData data, Transform Invitation)
	{	
		TutorialManager.instance.CallTutorial("spike_03", true, false, false);
		Envelope.GetComponent<tk2dUIItem>().OnClickUIItem += HandleEnvelopeClick;
		CreatePostcard(data, Invitation);
	}
	
	/// <summary>
	/// Makes the envelope clickable without building a postcard, because season-2 postcards were
	/// already built by OpenInvite or MoveInvites.
	/// </summary>
	void EnablePostcardBtn(Transform Envelope, InviteData data, Transform Invitation)
	{
		TutorialManager.instance.CallTutorial("spike_29", true, false, false);
		Envelope.GetComponent<tk2dUIItem>().OnClickUIItem += HandleEnvelopeClick;
	}

	void HandleEnvelopeClick(tk2dUIItem clickedItem)
	{
		// Unsubscribes first, so a second tap cannot run the opening again.
		clickedItem.OnClickUIItem -= HandleEnvelopeClick;
		SoundManager.PlaySound("sfx45_letter_tear");
		Transform Invitation = clickedItem.transform.parent;
		Transform Envelope = Invitation.Find("Envelope");
		Transform Postcard = Invitation.Find("Postcard");
		tk2dUIItem AcceptButton = Invitation.parent.Find("AcceptButton").GetComponent<tk2dUIItem>();
		tk2dTextMesh DaysAwayText = Invitation.parent.Find("Text").GetComponent<tk2dTextMesh>();
		InviteData data = Invitation.parent.GetComponent<StoredInviteData>().Data;
		
		tk2dSprite top = Envelope.Find("Top").GetComponent<tk2dSprite>();
		tk2dSprite bottom = Envelope.Find("Bottom").GetComponent<tk2dSprite>();
		
		// Stops the wobble that RotateEnvelope put on the Invitation and squares it up.
		DOTween.Kill(Invitation);		
		Invitation.localRotation = Quaternion.Euler(0,0,0);
		
		Transform Card = Postcard.Find("Card");
		Card.localRotation = Quaternion.Euler(0,0,0);
		
		//Flip Card
		if(data.Season == 2)
		{
			Transform InviteFront = Card.Find("Invite-Front");
			Transform InviteBack = Card.Find("Invite-Back");
			Transform InviteBackText = InviteBack.Find("Text");
			// The back is mirrored on x, so it reads correctly once the card has turned 180°.
			InviteBack.localScale = new Vector3(-1,1,1);
			InviteBackText.localPosition = new Vector3(InviteBackText.localPosition.x, InviteBackText.localPosition.y, 1);
		
			// Flips the card in two 0.25 s halves. Front and back are swapped at 90°, when the
			// card is edge-on, and the second half continues to 180°.
			Card.DOLocalRotate(new Vector3(0,90,0),0.25f)
				.SetEase(Ease.InQuad)
				.OnComplete(()=>{
					ChangeEnabledText(InviteFront, InviteBack);
				});
		
			Card.DOLocalRotate(new Vector3(0,180,0),0.25f)
				.SetEase(Ease.OutQuad)
				.SetDelay(0.25f);
		}
		else
		{
			// The envelope halves fly apart by relative moves, up and left for the top and down
			// and left for the bottom. The envelope is deactivated when the top finishes, and the
			// postcard is shown underneath.
			DOTween.Kill(Envelope);
			Envelope.localRotation = Quaternion.Euler(0,0,0);			
			top.transform.DOLocalMove( Vector3.up*600 + Vector3.left * 100, 0.5f)
				.SetEase(Ease.OutQuad)
				.SetRelative()
				.OnComplete(()=>{
					ActiveGameObject( Envelope.gameObject, false);
				});
			
			bottom.transform.DOLocalMove( Vector3.down*1800 + Vector3.left * 100, 0.5f)
				.SetEase(Ease.OutQuad)
				.SetRelative();
			
			top.transform.DOLocalRotate(new Vector3(0,0,15),0.5f)
				.SetEase(Ease.OutQuad);
			
			bottom.transform.DOLocalRotate(new Vector3(0,0,-15),0.5f)
				.SetEase(Ease.OutQuad);
			
			Postcard.gameObject.SetActive(true);
		}

		AcceptButton.transform.localScale = Vector3.zero;
		// Accept only gets its handlers once its pop-in has finished, so it cannot be tapped while
		// still growing.
		AcceptButton.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.5f).SetEase(Ease.OutBack).OnComplete(()=>{
			EnableBtn(AcceptButton);
		});
		
		AcceptButton.gameObject.SetActive(true);
		
		SaveManager.SetLocalizedText(FindDaysAway(data.Date).ToUpper(), DaysAwayText);
		
		DaysAwayText.transform.localScale = Vector3.zero;
		DaysAwayText.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.5f).SetEase(Ease.OutBack);
		DaysAwayText.gameObject.SetActive(true);
	}

	void ChangeEnabledText(Transform txtfront, Transform txtback)
	{
		txtfront.gameObject.SetActive(false);
		txtback.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Destroys both the Invite root and the Invitation, which was re-parented away from it. Assets
	/// that are no longer used are unloaded, and the remaining invites shift along.
	/// </summary>
	void DestroyInvite(GameObject obj, GameObject obj2)
	{
		Destroy(obj);
		Destroy (obj2);
		Resources.UnloadUnusedAssets();
		MoveInvites();
	}
	
	void CloseInvite(Transform Invitation)
	{
		InviteData data = Invitation.parent.GetComponent<StoredInviteData>().Data;
		tk2dUIItem AcceptButton = Invitation.parent.Find("AcceptButton").GetComponent<tk2dUIItem>();
		tk2dTextMesh DaysAwayText = Invitation.parent.Find("Text").GetComponent<tk2dTextMesh>();
		GameObject Invite = Invitation.parent.gameObject;
		// Moved under the map's scroll panel so the later move toward the pin happens in map
		// space.
		Invitation.parent = WorldMap.scrollPanel;
		Vector3 newScale = Invitation.localScale *0.5f;
		
		// Hides the accept button and text, halves the invitation's scale and fades the overlay to
		// 0, then hands over to AddMapPin.
		Sequence closeAnimation = DOTween.Sequence();
		closeAnimation.OnComplete(()=>{
			AddMapPin(data, Invite, Invitation);
		});
		
		closeAnimation.Append(AcceptButton.transform.DOScale( Vector3.zero, baseAnimTime).SetEase(Ease.InBack));
		closeAnimation.Join(DaysAwayText.transform.DOScale( Vector3.zero, baseAnimTime).SetEase(Ease.InBack));
		closeAnimation.Append(Invitation.DOScale( newScale, baseAnimTime).SetEase(Ease.InSine));
		closeAnimation.Join(DOTween.ToAlpha(()=> Fade.color, x=> Fade.color = x, 0, baseAnimTime).SetEase(Ease.OutQuad));	
		closeAnimation.Play();
	}
	
	/// <summary>
	/// Puts every renderer under t, inactive ones included, on layer 18.
	/// </summary>
	void SetInviteLayer(Transform t)
	{
		foreach(Renderer r in t.GetComponentsInChildren<Renderer>(true))
		{
			r.gameObject.layer = 18;
		}
	}
	
	/// <summary>
	/// An invite for today becomes a party pin, and any other date becomes a general pin, which for
	/// season 1 is a multi-pin child. The invitation then flies to the returned position while
	/// shrinking and tilting to -25° over 0.75 s, and DestroyInvite runs when it arrives.
	/// </summary>
	void AddMapPin ( InviteData data, GameObject Invite, Transform Invitation )
	{
		Vector3 posCreate = Vector3.zero;
		int daysAwayInt = FindDaysAwayInt(data.Date);
		if(data.Date == DateTime.Now.ToShortDateString())
		{
			posCreate = CreatePartyPin(data.Season, daysAwayInt, data.Pony, 0);
			WorldMap.ZoomToPointSmooth( posCreate , 1.5f);
		}
		else
		{
			posCreate = CreateGeneralPin(data.Season, daysAwayInt, data.Pony, 0);
			WorldMap.ZoomToPointSmooth( posCreate , 1.5f);
		}
		
		Sequence MapAnimation = DOTween.Sequence();
		MapAnimation.OnComplete(()=>{
			DestroyInvite(Invite, Invitation.gameObject);
		});

		MapAnimation.AppendCallback(()=>{
			SetInviteLayer(Invitation);
		});
		MapAnimation.Append(Invitation.DOLocalMove(posCreate, baseAnimTime * 1.5f).SetEase(Ease.OutSine));	
		MapAnimation.Join(Invitation.DOScale(Vector3.zero, baseAnimTime * 1.5f).SetEase(Ease.OutSine));		
		MapAnimation.Join(Invitation.DOLocalRotate(new Vector3(0,0,-25), baseAnimTime * 1.5f, RotateMode.Fast).SetEase(Ease.OutSine));	
		MapAnimation.Play();
	}
	
	/// <summary>
	/// NextInvite has already removed the accepted entry, so the invite now at index 0 becomes the
	/// front one. After a 1 s delay every invitation slides 1750 units left. The new front one
	/// starts wobbling and becomes clickable when its slide ends.
	/// </summary>
	void MoveInvites()
	{
		for(int i = 0; i<OpenedInvites.Count; i++)
		{
			InviteData data = OpenedInvites[i].GetComponent<StoredInviteData>().Data;
			Transform Invitation = OpenedInvites[i].Find("Invitation");
			Transform Envelope = Invitation.Find("Envelope");
			
			//Respectively Move
			if(i == 0)
			{
				if(data.Season == 2)
				{
					OpenedInvites[i].Find("Invitation").DOLocalMove(new Vector3(-1750,0,0),baseAnimTime).SetRelative().SetEase(Ease.OutQuad).SetDelay(baseAnimTime * 2).OnStart(()=>{
						RotateEnvelope(Invitation, 2);
					})
						.OnComplete(()=>{
							EnablePostcardBtn(Envelope, data, Invitation);
						});
				}
				else
				{
					OpenedInvites[i].Find("Invitation").DOLocalMove(new Vector3(-1750,0,0),baseAnimTime).SetRelative().SetEase(Ease.OutQuad).SetDelay(baseAnimTime * 2).OnStart(()=>{
						RotateEnvelope(Invitation, 5);
					})
						.OnComplete(()=>{
							EnableEnvelopeBtn(Envelope, data, Invitation);
						});
				}
			}
			else
			{
				if(i == 1 && data.Season == 2)
				{
					Envelope.Find("Top").gameObject.SetActive(false);
					Envelope.Find("Bottom").gameObject.SetActive(false);
					CreatePostcard(data, Invitation);
				}
				
				OpenedInvites[i].Find("Invitation").DOLocalMove(new Vector3(-1750,0,0),baseAnimTime).SetRelative().SetEase(Ease.OutQuad).SetDelay(baseAnimTime *2);
			}
		}
		
		//If no invites open, close Fade
		if(OpenedInvites.Count <= 0)
		{
			DOTween.ToAlpha(()=> Fade.color, x=> Fade.color = x, 0, baseAnimTime/2).SetEase(Ease.OutQuad).OnComplete(()=>{
				ActiveGameObject( Fade.gameObject, false);
			});	
		}
		else
		{
			DOTween.ToAlpha(()=> Fade.color, x=> Fade.color = x, 0.75f, baseAnimTime/2).SetDelay(baseAnimTime *2).SetEase(Ease.OutQuad);
		}
	}
	
	/// <summary>
	/// Tilts to -rotAmount, then swings to +rotAmount and back every 0.25 s until a Kill on this
	/// transform stops it.
	/// </summary>
	void RotateEnvelope(Transform Envelope, float rotAmount = 5)
	{
		Envelope.localRotation = Quaternion.Euler(0,0,-rotAmount);
		Envelope.DOLocalRotate(new Vector3(0,0,rotAmount), 0.25f, RotateMode.Fast)
					.SetEase(Ease.InOutQuad)
					.SetLoops(-1, LoopType.Yoyo);
	}
	
	void NextInvite()
	{
		SoundManager.PlaySound("sfx8_invites_next");
		// Closes the front invitation, then drops index 0 from both lists so OpenedInvites and
		// MailInvites stay aligned. The close animation keeps its own references.
		CloseInvite(OpenedInvites[0].Find("Invitation"));
		OpenedInvites.RemoveAt(0);
		MailInvites.RemoveAt(0);
	}
	
	void EnableBtn(tk2dUIItem clickedItem)
	{
		// The accept tutorials are tried only for the button named AcceptButton.
		if(clickedItem.name == "AcceptButton"){
			if(!TutorialManager.instance.CallTutorial("spike_04", true, false, false)){
				TutorialManager.instance.CallTutorial("spike_05", true, false, false);
			}
		}
		if(clickedItem!=null){
			clickedItem.OnClickUIItem += AcceptInvite;
			clickedItem.OnDownUIItem += HandleAcceptDown;
			clickedItem.OnUpUIItem += HandleAcceptUp;
		}
	}
	
	void DisableBtn(tk2dUIItem clickedItem)
	{
		if(clickedItem!=null){
			clickedItem.OnClickUIItem -= AcceptInvite;
			clickedItem.OnDownUIItem -= HandleAcceptDown;
			clickedItem.OnUpUIItem -= HandleAcceptUp;
		}
	}
	
	/// <summary>
	/// Gives press feedback by scaling to 0.9 over 0.1 s. HandleAcceptUp restores full scale.
	/// </summary>
	void HandleAcceptDown(tk2dUIItem clickedItem)
	{
		DOTween.Kill(clickedItem.transform);
		clickedItem.transform.DOScale(Vector3.one * 0.9f, 0.1f);
	}
	
	void HandleAcceptUp(tk2dUIItem clickedItem)
	{
		DOTween.Kill(clickedItem.transform);
		clickedItem.transform.DOScale(Vector3.one, 0.1f);
	}
	
	void AcceptInvite(tk2dUIItem clickedItem)
	{
		// The handlers are removed first, so a double tap accepts once.
		DisableBtn(clickedItem);
		
		SoundManager.PlaySound("sfx9_general_tap");
		
		// The accept button sits directly under the Invite root, which carries the
		// StoredInviteData.
		InviteData data = clickedItem.transform.parent.GetComponent<StoredInviteData>().Data;
		switch(data.Season)
		{
			case 1:
				// The invite is stored for its date with 0 stars, and its mail entry is removed.
				SaveManager.SetInvite(data.Date, data.Pony, 0);
				SaveManager.RemoveMail(data.Date);
				break;
			case 2:
				SaveManager.SetInvite_Season2(data.Date, data.Pony, 0);
				SaveManager.RemoveMail_Season2(data.Date);
				break;
		}
		NextInvite();
	}
	
	void ActiveGameObject(GameObject obj, bool enabled)
	{
		// Deactivating the Fade overlay is the point where spike_30 is tried.
		if(obj.name == "Fade" && !enabled){
			TutorialManager.instance.CallTutorial("spike_30", true, false, false);
		}
		obj.SetActive(enabled);
	}
	
	/// <summary>
	/// Animates the sprites named "Mail" plus an index between the current count and the new one,
	/// skipping indices with no such child. Only Mail1 to Mail3 have home positions. The new amount
	/// is stored as currMail at the end.
	/// </summary>
	void UpdateMail(int amount)
	{
		if(amount > currMail){
			// Growing. Example: currMail 0 and amount 2 visits 0, 1 and 2, so Mail1 and Mail2 drop
			// in from 350 above with delays of 0.1 s and 0.2 s, then start bobbing.
			for(int i = currMail; i <= (amount); i++){
				if(Mail.Find("Mail"+(i))){
					tk2dSprite sprite = Mail.Find("Mail"+(i)).GetComponent<tk2dSprite>();
					sprite.color = new Color(1,1,1,0);
					DOTween.ToAlpha(()=> sprite.color, x=> sprite.color = x,1,0.25f)
						.SetEase(Ease.OutCubic)
						.SetDelay(0.1f * i);
					
					//Animate Slamming Into Place
					Vector3 pos = mailHomePos[i-1];
					
					Transform mail = Mail.Find("Mail"+(i));
					DOTween.Kill(mail);
					mail.localRotation = Quaternion.Euler(0,0,0);
					mail.localPosition = pos + Vector3.up *350;
					mail.DOLocalMoveY(pos.y, 0.5f)
						.SetEase(Ease.InCubic)
						.SetDelay(0.1f * i)
						.OnComplete(()=>{
							IdleMail(pos, mail);
						});
				}
			}
		}else{
			// Shrinking: sprites rise 350 and fade out. The delay 0.1 × (3 - i) sends Mail3 off
			// first.
			for(int i = currMail; i >= (amount); i--){
				if(Mail.Find("Mail"+(i))){
					tk2dSprite sprite = Mail.Find("Mail"+(i)).GetComponent<tk2dSprite>();
					sprite.color = new Color(1,1,1,1);
					DOTween.ToAlpha(()=> sprite.color, x=> sprite.color = x, 0,0.5f)
						.SetEase(Ease.OutCubic)
						.SetDelay(0.1f * (3-i));
					
					//Animate Out
					Vector3 pos = mailHomePos[i-1];
					
					Transform mail = Mail.Find("Mail"+(i));
					DOTween.Kill(mail);
					mail.localRotation = Quaternion.Euler(0,0,0);
					mail.localPosition = pos;
					mail.DOLocalMoveY(pos.y +350, 0.5f)
						.SetEase(Ease.OutCubic)
						.SetDelay(0.1f * (3-i));
				}
			}
		}
		currMail = amount;
	}
	
	/// <summary>
	/// Bobs the mail 25 above its home position forever.
	/// </summary>
	void IdleMail(Vector3 HomePos, Transform Mail)
	{
		Mail.DOLocalMoveY(HomePos.y+25, 0.5f)
					.SetEase(Ease.OutCubic)
					.SetLoops(-1, LoopType.Yoyo);
	}

	#endregion

	#region Goodies
	private void SetupGoodies()
	{
		goodiesHome = Goodies.localPosition;
	}

	/// <summary>
	/// One loop lasts 1.65 s. The first 0.5 s is a hop of 50 with an x squash to 0.75. Then comes a
	/// 0.1 s tilt to 5° with the scale restored using a strong OutBack overshoot, a 0.2 s wiggle, a
	/// 0.1 s return to 0°, a 0.25 s drop and a 0.5 s pause.
	/// </summary>
	private void DrawAttentionGoodies()
	{
		//If it's mid-animation, kill it
		if(goodiesSeq != null)
			goodiesSeq.Kill();

		//Reset Goodies position
		Goodies.localPosition = goodiesHome;
		Goodies.localRotation = Quaternion.Euler(0,0,0);

		goodiesSeq = DOTween.Sequence();
		goodiesSeq.Append(Goodies.DOLocalMoveY(50, 0.5f).SetRelative().SetEase(Ease.OutCubic));
		goodiesSeq.Join(Goodies.DOScale(new Vector3(.75f,1,1), 0.5f).SetEase(Ease.OutCubic));
		goodiesSeq.Append(Goodies.DOLocalRotate(new Vector3(0,0,5),0.1f));
		goodiesSeq.Join(Goodies.DOScale(new Vector3(1,1,1), 0.1f).SetEase(Ease.OutBack,5f));
		goodiesSeq.Append(Goodies.DOLocalRotate(new Vector3(0,0,-5),0.1f).SetLoops(2, LoopType.Yoyo));
		goodiesSeq.Append(Goodies.DOLocalRotate(new Vector3(0,0,0),0.1f));
		goodiesSeq.Append(Goodies.DOLocalMoveY(-50, 0.25f).SetRelative().SetEase(Ease.InCubic));
		goodiesSeq.AppendInterval(0.5f);
		goodiesSeq.SetLoops(-1);

		goodiesSeq.Play();
	}
	#endregion

	#region Utilities
	//Calcs days away
	int FindDaysAwayInt( string date)
	{
		// Returns the first offset from today whose short date string equals date. The loop ends
		// only on such a match.
		int i = 0;

		bool foundDate = false;
		int count = 0;

		while(!foundDate)
		{
			DateTime GetDate = DateTime.Now;
			string dateTemp = GetDate.AddDays(count).ToShortDateString();

			if(dateTemp == date){
				i = count;
				foundDate = true;
			}

			count++;
		}
		
		return i;
	}
	
	/// <summary>
	/// Searches like FindDaysAwayInt, then formats the offset: 0 gives the localized today, 1 gives
	/// tomorrow, and larger offsets combine calendar_05, the number and calendar_04.
	/// </summary>
	string FindDaysAway ( string date)
	{
		string s = string.Empty;

		bool foundDate = false;
		int count = 0;

		while(!foundDate)
		{
			DateTime GetDate = DateTime.Now;
			string dateTemp = GetDate.AddDays(count).ToShortDateString();

			if(dateTemp == date){
				//Today
				if(count == 0){
					s = SaveManager.GetLocalizedString("days", "today");
				}else if(count == 1){
					s = SaveManager.GetLocalizedString("days", "tomorrow");
				} else {
					// Turkish puts the number first, then calendar_04 and calendar_05. Other
					// languages use calendar_05, the number and calendar_04, so 3 gives
					// calendar_05 followed by " 3 " and calendar_04.
					if(SaveManager.LANGUAGE == "tr"){
						//Turkish
						s = count + " " + SaveManager.GetLocalizedString("data", "calendar_04") + " " + SaveManager.GetLocalizedString("data", "calendar_05");
					}else{					
						s = SaveManager.GetLocalizedString("data", "calendar_05") + " " + count + " " + SaveManager.GetLocalizedString("data", "calendar_04");
					}
				}
				foundDate = true;
			}

			count++;
		}
		
		return s;
	} 

	/// <summary>
	/// Same wording as the string overload, but takes the offset directly.
	/// </summary>
	string FindDaysAway(int daysAway)
	{
		string s = string.Empty;
		if(daysAway == 0){
			s =  SaveManager.GetLocalizedString("days", "today");
		}
		else if(daysAway == 1){
			s =  SaveManager.GetLocalizedString("days", "tomorrow");
		}
		else{
			if(SaveManager.LANGUAGE == "tr"){
				s =  daysAway + " " + SaveManager.GetLocalizedString("data", "calendar_04") + " " + SaveManager.GetLocalizedString("data", "calendar_05");
			}else{					
				s =  SaveManager.GetLocalizedString("data", "calendar_05") + " " + daysAway + " " + SaveManager.GetLocalizedString("data", "calendar_04");
			}
		}
		
		return s;
	}
		
	string FindDay(int daysAway)
	{
		// Looks up the weekday name in lower case. Example: on a Monday, daysAway 2 uses the key
		// "wednesday".
		return SaveManager.GetLocalizedString("days", DateTime.Now.AddDays(daysAway).DayOfWeek.ToString().ToLower() );
	}
	#endregion
}
