/*
 * Runs the party table scene: it lays out plates, dishes, drinks, cups and gift favors, lets
 * players drag plates onto seats and food onto plates, and lets them pour drinks into cups. In
 * Host scan mode setup is staged: players drag four plates onto hotzones, then the add button
 * opens a table runner from which four items are picked one at a time. The third pick brings in
 * the cups, and the fourth brings in the gifts and calls StartTable; every other mode lays the
 * whole table out in Start. Update polls drag state every frame, while the tk2dUIItem down events
 * mostly set flags and offsets for those polling loops to act on. DOTween drives the animations,
 * and several of its completion callbacks move the flow forward.
 */
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;

/// <summary>
/// Each TableUIManager assigns itself to the static instance in Awake, so instance returns the last
/// one to wake. HandleItemDown and HandleItemUp are virtual, and the centerpiece and spacing fields
/// are protected, so a subclass can change drag handling and layout.
/// </summary>
public class TableUIManager : UIManager
{
    #region Public Variables
    // tk2dSpriteCollectionData for TableShared sprites
    public tk2dSpriteCollectionData TableSharedCollection;

    // GUI components
    public tk2dUIItem AddItem;

    // Item Prefabs
    public GameObject FoodItem;
    public GameObject FavorItem;
    /// <summary>
    /// Instantiated once per seat. Both plate builders read its tk2dSpriteFromTexture and
    /// StoreValues components, and CreateFreePlates also reads its tk2dUIItem, all through
    /// GetComponent with the results used directly.
    /// </summary>
    public GameObject Plate;

    // Star Prefabs
    public GameObject Stars;
    /// <summary>
    /// CreateStarParticle spawns StarsSmall when small is true, which is how ReplaceFood and
    /// ChooseFood call it, and spawns Stars otherwise.
    /// </summary>
    public GameObject StarsSmall;

    // Centerpiece Prefab component
    public GameObject Centerpiece;

    // Panel Components
    public tk2dSlicedSprite Fade;

    // Join Components
    public tk2dSprite PartyStart;

    // Crumb Dust Prefab
    public GameObject CrumbDust;

    // PartyTextPrefab for the localization
    public GameObject PartyTextPrefab;

    // Item Parent Objects
    public Transform Plates;
    /// <summary>
    /// Food holds one child per dish slot. CheckFood reads an Icon child from every child it finds
    /// empty, and StartTable and the pick and refill flows all iterate over it or parent into it.
    /// </summary>
    public Transform Food;
    /// <summary>
    /// Children of Cups are the pour targets tested in DragFood and are scaled in by LoadCups.
    /// </summary>
    public Transform Cups;
    /// <summary>
    /// GenerateFavors matches the children of Gifts, in order, to the season favor list. OpenGift
    /// needs each child to have a Top child, a Gifts component, a FavorItem holder and Confetti and
    /// Confetti2 particle children.
    /// </summary>
    public Transform Gifts;

    // Popup Components
    public GameObject NewIcon;
    /// <summary>
    /// The TableRunner prefab must contain Container, Left, Right, BG and Shadow children. BG, Left
    /// and Right each need TopStitch and BottomStitch children, because CreateTableRunner and
    /// CloseAddItem look them all up by name.
    /// </summary>
    public GameObject TableRunner;
    #endregion

    #region Private Variables
    /// <summary>
    /// Holds the live runner. It is non-null from CreateTableRunner until DestroyTable or
    /// EnableAddItem clears it, and while it is set OpenAddItem and OpenRefillItem refuse to open a
    /// second runner.
    /// </summary>
    private GameObject tablerunner;

    // Transforms set by the scene
    public Transform[] Hotzones;

    // Targets Transforms for Replacing Food
    private Transform AddTarget;

    // A list of all the gameObjects we can drag and store
    private List<tk2dUIItem> foodItems = new List<tk2dUIItem>();
    /// <summary>
    /// foodItems holds the draggable dishes that DragFood polls. dragItems holds only the free
    /// plates from CreateFreePlates, which DragPlates polls. Snapped plates stay in dragItems, but
    /// they are skipped because their down handler is removed, so isDown is never set again.
    /// </summary>
    private List<tk2dUIItem> dragItems = new List<tk2dUIItem>();

    // Toggle Centerpiece Scaling
    protected bool centerpieceScales = true;
    /// <summary>
    /// When centerpieceScales is true, StartTable grows the centerpiece from zero to
    /// centerpieceScale on every axis. Both values matter only when StartTable animates.
    /// </summary>
    protected float centerpieceScale = 1f;

    // Spacing variables
    protected float foodSpacingX = 450f;
    /// <summary>
    /// These are the offsets of the four dish slots from the Food parent: picks 1 and 2 go to plus
    /// and minus foodSpacingX on x, and picks 3 and 4 to plus and minus foodSpacingY on y.
    /// LoadTable and ChooseFood both use these values, so the two layouts match.
    /// </summary>
    protected float foodSpacingY = 450f;

    // Snap distances for items to snap to UI, Food, and Cups
    private float snapPlate = 200f;
    /// <summary>
    /// Snap radii in world units: a dragged plate takes a free hotzone within snapPlate, a pouring
    /// item engages a cup within snapPour, a ladle within snapPourLadel, and a dish lands on a
    /// plate within snapFood. Distances are taken as Vector2, so z is ignored.
    /// </summary>
    private float snapPour = 300f;
    private float snapPourLadel = 200f;
    private float snapFood = 200f;
    #endregion

    #region Host Pony
#pragma warning disable
    /// <summary>
    /// SpeechEnabled gates the idle voice lines in CheckIdle. It is cleared while a host voice-over
    /// chain plays and set again by EnableSpeech.
    /// </summary>
    [HideInInspector]
    public bool SpeechEnabled;

    /// <summary>
    /// Set by StartTable; until then CheckIdle plays no idle lines.
    /// </summary>
    [HideInInspector]
    public bool partyStarted;

    /// <summary>
    /// Taken from CurrentPlayers[0] in Start. It picks the voice-over clip names, the runner stitch
    /// color and the host manifest in CreateChoosePool, and it is the first argument to every
    /// SetItemSeen call.
    /// </summary>
    private string HostPony;
    /// <summary>
    /// False only in Host scan mode, where plates and dishes are placed by hand.
    /// </summary>
    private bool TableSet;
    /// <summary>
    /// Counts the picks made through ChooseFood; refills do not change it. Because
    /// CreateTableRunner reads it before the pick is counted, picks 1 and 2 offer food and picks 3
    /// and 4 offer drinks. Once it reaches 4 the add button stays off.
    /// </summary>
    private int itemsAdded;
    /// <summary>
    /// Counts the plates snapped onto hotzones; the fourth snap arms the add button.
    /// </summary>
    private int platesLocked;
    #endregion

    #region Idle Timers
    /// <summary>
    /// Seconds counted toward the 60-second check. It is reset only after the spike_16 tutorial has
    /// been seen.
    /// </summary>
    private float TimeElapsed;
    /// <summary>
    /// Latches the 60-second check so it runs once until it is reset.
    /// </summary>
    private bool PlayedTime;
    /// <summary>
    /// Seconds since mouse button 0 was last held; it drives the 15-second idle prompt.
    /// </summary>
    private float TutorialIdle;
    /// <summary>
    /// True once an idle prompt has been attempted in the current idle stretch; pressing the mouse
    /// button clears it.
    /// </summary>
    private bool PlayedIdle;
    /// <summary>
    /// Index into the three idle clips. It advances only when a tutorial call succeeds.
    /// </summary>
    private int IdleVO;
    /// <summary>
    /// Set when the 60-second mark is first reached.
    /// </summary>
    public bool DidVisit = false;
#pragma warning restore
    #endregion

    #region Static Members

    /// <summary>
    /// Assigned in Awake before base.Awake runs.
    /// </summary>
    private static TableUIManager _instance;

    public static TableUIManager instance
    {
        get { return _instance; }
    }

    #endregion

    #region Overrides
    protected override void Awake()
    {
        // Tell the GameManager we're in the UIManager
        _instance = this;
        // Run Base Awake Code
        base.Awake();
    }

    /// <summary>
    /// Builds the scene in a fixed order: the localized banner text, the favors inside the gifts,
    /// then either the free plate stack or the full preset table, then a fresh tracking dictionary,
    /// and finally base.Start. The plate builders read CurrentPlayers[0] through [3], so four
    /// players must be present.
    /// </summary>
    protected override void Start()
    {
        // Get the Host Pony based off Player 1
        HostPony = MainController.instance.CurrentPlayers[0];
        SetupLocalization();
        // Tell the GameManager how many Fingers this scene supports
        UseMultitouch();
        // Should we set the pony buttons active or not
        if (MainController.instance.scanMode == MainController.ScanMode.Host)
            TableSet = false;
        else
            TableSet = true;

        // The favors are built before the branch, so every gift already holds its hidden favor
        // when LoadGifts arms it, on either path.
        GenerateFavors();
        SpeechEnabled = true;
        // In Host scan mode the player seats the plates by hand. In any other mode the seats,
        // dishes, cups and gifts are laid out at once, and the party starts with no intro
        // animation (animTime 0).
        if (!TableSet)
            CreateFreePlates();
        else
        {
            CreateSetPlates();
            // FadeAddItem and LoadCups receive zero duration and zero delay, so the add button
            // vanishes and the cups reach full scale with no visible tween.
            FadeAddItem(0f, 0f);
            LoadTable();
            LoadCups(0f, 0f);
            LoadGifts();
            // StartTable runs last because it attaches drag handlers only to the FoodItems that
            // LoadTable has already parented under Food.
            StartTable(0f, 0f, 3f);
        }

        // A new dictionary is made each time the scene starts, so the counts cover one table
        // session. In this class HandleItemDown raises Drink Taps and ReplaceFood raises Food
        // Refills, so those key spellings must match the lookups there.
        MainController.instance.TableTrackingData = new Dictionary<string, int>()
        {
            { "Food Eatten", 0},
            { "Food Refills", 0},
            { "Drink Taps", 0},
            { "Cup Taps", 0},
            { "Centerpiece Taps", 0},
            { "Favor Taps", 0},
        };

        // Run Base Start
        base.Start();

        // Until the spike_16 tutorial has been seen, the pullout menu starts hidden; CheckIdle
        // shows it and opens it after 60 seconds.
        if(!SaveManager.GetTutorialSeen("spike_16"))
            PulloutMenu.instance.HideMenu();
    }

    /// <summary>
    /// In Join mode, speech stays off while the host's _02 line plays. EnableSpeech, registered on
    /// the voice-over finish callback, turns speech back on and removes itself.
    /// </summary>
    protected override void Init()
    {
        // Wait for Speech if Joining
        if (MainController.instance.scanMode == MainController.ScanMode.Join)
        {
            SpeechEnabled = false;
            SoundManager.PlayVoiceOverChain(new [] { HostPony.ToLower()+"_02" }, HostPony);
            SoundManager.OnVOFinishCallback += EnableSpeech;
        }

        // Run Base Init
        base.Init();
    }

    /// <summary>
    /// Only an item named PlayButton is handled; clicks on items with any other name are ignored.
    /// </summary>
    protected override void HandleClick(tk2dUIItem clickedItem)
    {
        switch (clickedItem.name)
        {
            case "PlayButton":
                MainController.instance.FadeOutToScene("Home");
                break;
        }
    }

    #endregion

    /// <summary>
    /// Instantiates the localized banner text under PartyStart and copies the prefab's local
    /// position, rotation and scale, so the text sits where the prefab was authored. Renaming the
    /// copy to the prefab name drops Unity's (Clone) suffix; StartTable later looks the text up
    /// under PartyStart by the name PartyText.
    /// </summary>
    void SetupLocalization()
    {
        // Get the GameObject reference of the Prefab
        GameObject PartyTextGO = Instantiate(PartyTextPrefab) as GameObject;
        PartyTextGO.name = PartyTextPrefab.name;
        // Setup Target Parent
        PartyTextGO.transform.parent = PartyStart.transform;
        // Setup Position
        PartyTextGO.transform.localPosition = PartyTextPrefab.transform.localPosition;
        // Setup basic Rotation
        PartyTextGO.transform.localRotation = PartyTextPrefab.transform.localRotation;
        // Setup basic Scale
        PartyTextGO.transform.localScale = PartyTextPrefab.transform.localScale;
    }

    /// <summary>
    /// Fires once per subscription: it removes itself from OnVOFinishCallback before turning speech
    /// back on, so each subscription made in Init or StartTable runs a single time.
    /// </summary>
    void EnableSpeech()
    {
        SoundManager.OnVOFinishCallback -= EnableSpeech;
        SpeechEnabled = true;
    }

    /// <summary>
    /// Gives every child of Gifts a hidden favor: a FavorItem holder at zero scale with the item
    /// prefab inside it. Gift j takes entry j of the season's favor list, so that list needs at
    /// least as many entries as Gifts has children. Special items also swap the gift's box sprites
    /// and add a set icon to the lid.
    /// </summary>
    void GenerateFavors()
    {
        int j = 0;
        foreach (Transform t in Gifts)
        {
            GameObject favor = Instantiate(FavorItem) as GameObject;
            favor.name = "FavorItem";
            // Setup Target Parent
            favor.transform.parent = t;
            // Setup Position
            favor.transform.localPosition = new Vector3(0f, 25f, -2f);
            // Zero scale keeps the favor invisible until OpenGift scales the holder up to one.
            favor.transform.localScale = Vector3.zero;

            // Load Favor Item
            string fav = string.Empty;

            if (MainController.instance.CalendarSeason == 1)
                fav = SaveManager.FavorItems[j];
            else if (MainController.instance.CalendarSeason == 2)
                fav = SaveManager.FavorItems_Season2[j];

            // The folder is the text before the first underscore, so a name like X_Cup loads the
            // prefab at Items/X/Favors/X_Cup.
            string cat = fav.Split('_')[0];

            GameObject actualItem = Instantiate(Resources.Load("Items/" + cat + "/Favors/" + fav)) as GameObject;
            actualItem.name = fav;
            // Set it as a child
            actualItem.transform.parent = favor.transform;
            // Setup Position
            actualItem.transform.localPosition = Vector3.zero;
            // Make Sure Scale is 1
            actualItem.transform.localScale = Vector3.one;

            // Make special items special
            if (SaveManager.CheckSpecialItem(fav))
            {
                t.GetComponent<tk2dSprite>().SetSprite(TableSharedCollection, "Special-GiftBottom");
                t.Find("Top").GetComponent<tk2dSprite>().SetSprite(TableSharedCollection, "Special-GiftTop");

                // The icon sprite is named Icon- followed by the item's set name, and it sits
                // slightly in front of the lid at z -0.1.
                GameObject iconGO = new GameObject("Icon");
                iconGO.transform.parent = t.Find("Top");
                iconGO.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                tk2dSprite spr = iconGO.AddComponent<tk2dSprite>();
                spr.SetSprite(TableSharedCollection, "Icon-" + SaveManager.GetSpecialItemSet(fav));
            }
            
            j++;
        }
    }

    /// <summary>
    /// Builds the Host-mode plate stack: four draggable plates, one per player. Each step offsets
    /// the next plate by 5 units in x and y and by 1 in z, so plate i sits at (-5i, 5i, -i) under
    /// Plates, e.g. plate 3 at (-15, 15, -3). Each plate's HomePosition is its place in the stack,
    /// so HandleItemUp tweens a plate released away from a hotzone back there.
    /// </summary>
    void CreateFreePlates()
    {
        for (int i = 0; i < 4; i++)
        {
            GameObject oGO = Instantiate(Plate) as GameObject;
            oGO.name = "Plate";
            // Setup Target Parent
            oGO.transform.parent = Plates;
            // Setup Position
            oGO.transform.localPosition = new Vector3(i * -5, i * 5, -i);
            // Setup the prefab
            tk2dSpriteFromTexture oSPFT = oGO.GetComponent<tk2dSpriteFromTexture>();
            oSPFT.texture = Resources.Load("Images/Ponies/" + MainController.instance.CurrentPlayers[i] + "/Plate") as Texture;
            oSPFT.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
            oSPFT.spriteCollectionSize.pixelsPerMeter = 1;
            // ForceBuild regenerates the sprite so the new texture, anchor and pixelsPerMeter
            // setting take effect.
            oSPFT.ForceBuild();
            // Setup input
            tk2dUIItem oUI = oGO.GetComponent<tk2dUIItem>();
            // These handlers only set isDown and the drag offset, or tween the plate home;
            // DragPlates does the dragging itself each frame and removes both handlers when the
            // plate snaps.
            oUI.OnDownUIItem += HandleItemDown;
            oUI.OnReleaseUIItem += HandleItemUp;
            // Setup Storage
            StoreValues GUI = oGO.GetComponent<StoreValues>();
            GUI.HomePosition = oGO.transform.position;
            GUI.Pony = MainController.instance.CurrentPlayers[i];
            // Slot 0 is a placeholder until DragPlates assigns the slot of the hotzone the plate
            // lands on.
            GUI.Slot = 0;
            // Add into Drag List
            dragItems.Add(oUI);

            // Only the last plate built is highlighted; HandleItemDown removes a plate's highlight
            // as soon as it is grabbed.
            if (i == 3)
                HighlightManager.instance.AddHighlight(oGO, 1.5f, Vector2.zero, 0);
        }
    }

    /// <summary>
    /// Preset seating: plate i goes onto Hotzones[i] with slot i, and that hotzone's sprite is
    /// hidden. These plates get no input handlers and never enter dragItems, so they cannot be
    /// moved. Hotzones must hold at least four entries.
    /// </summary>
    void CreateSetPlates()
    {
        for (int i = 0; i < 4; i++)
        {
            GameObject oGO = Instantiate(Plate) as GameObject;
            oGO.name = "Plate";
            // Setup Target Parent
            oGO.transform.parent = Plates;
            // Setup Position
            oGO.transform.position = Hotzones[i].position;
            // Disable the Hotzone sprite
            Hotzones[i].gameObject.SetActive(false);
            // Setup the prefab
            tk2dSpriteFromTexture oSPFT = oGO.GetComponent<tk2dSpriteFromTexture>();
            oSPFT.texture = Resources.Load("Images/Ponies/" + MainController.instance.CurrentPlayers[i] + "/Plate") as Texture;
            oSPFT.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
            oSPFT.spriteCollectionSize.pixelsPerMeter = 1;
            oSPFT.ForceBuild();
            // Setup the speech bubbles
            SpeechBubbleUIManager.instance.SetupSpeechBubble(i, MainController.instance.CurrentPlayers[i]);
            // Setup Storage
            StoreValues GUI = oGO.GetComponent<StoreValues>();
            GUI.Pony = MainController.instance.CurrentPlayers[i];
            GUI.Slot = i;
        }
    }

    /// <summary>
    /// Polling order each frame: plates first, then dishes, then the empty-dish check, then the
    /// idle timers.
    /// </summary>
    void Update()
    {
        DragPlates();
        DragFood();
        CheckFood();
        CheckIdle();
    }

    /// <summary>
    /// Runs two timers. After 15 seconds with mouse button 0 not held, one idle tutorial is
    /// attempted per idle stretch, cycling through spike_13, spike_14 and spike_15. That happens
    /// only after the party has started, while the pullout menu is closed and speech is enabled.
    /// After 60 seconds the pullout menu is shown; what follows depends on the tutorial flags.
    /// </summary>
    void CheckIdle()
    {
        TimeElapsed += Time.deltaTime;
        TutorialIdle += Time.deltaTime;

        // Holding mouse button 0 restarts the idle stretch and allows another prompt after 15 more
        // seconds.
        if (Input.GetMouseButton(0))
            TutorialIdle = 0f;
        if (Input.GetMouseButton(0))
            PlayedIdle = false;

        // PlayedIdle is set even when the conditions below fail, so a skipped prompt waits for the
        // next press and then another 15 seconds.
        if (TutorialIdle >= 15f && !PlayedIdle)
        {
            PlayedIdle = true;

            if (partyStarted && !PulloutMenu.instance.open && SpeechEnabled)
            {
                string[] IdleVOs = new [] { "spike_13", "spike_14", "spike_15" };
                // The index advances only when CallTutorial returns true; with three clips it goes
                // 0, 1, 2, then back to 0.
                if (TutorialManager.instance.CallTutorial(IdleVOs[IdleVO], false, true, false))
                {
                    IdleVO++;
                    if (IdleVO > IdleVOs.Length - 1)
                        IdleVO = 0;
                }
            }
        }

        // With tutorials disabled, this block runs once because PlayedTime stays true. With
        // spike_16 unseen, any open runner is closed and the menu is opened, also once. With
        // spike_16 seen, TimeElapsed and PlayedTime are reset, so the check fires every 60 seconds
        // and offers spike_25 whenever the menu is closed.
        if (TimeElapsed > 60f && !PlayedTime)
        {
            DidVisit = true;
            PulloutMenu.instance.ShowMenu();
            PlayedTime = true;

            if(!SaveManager.DisableTutorials)
                if (!SaveManager.GetTutorialSeen("spike_16"))
                {
                    // While the table is still being set and fewer than four items have been
                    // picked, an open runner closes through EnableAddItem so the add button
                    // returns; otherwise it closes through DestroyTable. CloseAddItem returns at
                    // once when no runner exists.
                    if (tablerunner != null && !TableSet && itemsAdded < 4)
                        CloseAddItem();
                    else
                    {
                        // Hiding the refill icon lets CheckFood show and arm it again while its dish is empty.
                        if (tablerunner != null && AddTarget != null)
                            AddTarget.Find("Icon").gameObject.SetActive(false);
                        CloseAddItem(true);
                    }
                    PulloutMenu.instance.OpenMenu();
                }
                else
                {
                    TimeElapsed = 0;
                    PlayedTime = false;
                    if (!PulloutMenu.instance.open)
                    {
                        TutorialManager.instance.CallTutorial("spike_25", false, false, false);
                    }
                }

        }
    }

    /// <summary>
    /// Arms the refill button of every emptied dish. A Food child counts as empty when its children
    /// have no children of their own: for a child with children A and B holding 2 and 0 children,
    /// donefood is 2, so it is not empty. The active Icon doubles as the already-armed flag, so
    /// OpenRefillItem is subscribed once rather than every frame while the dish stays empty.
    /// </summary>
    void CheckFood()
    {
        // If there's no food in a plate...
        foreach (Transform t in Food)
        {
            int donefood = 0;
            foreach (Transform c in t)
                foreach (Transform f in c)
                    donefood++;

            if (donefood <= 0)
            {
                if (!t.Find("Icon").gameObject.activeSelf)
                {
                    t.Find("Icon").gameObject.SetActive(true);
                    HighlightManager.instance.AddHighlight(t.Find("Icon").gameObject, 1.5f, Vector2.zero, 0);
                    t.Find("Icon").GetComponent<tk2dUIItem>().OnClickUIItem += OpenRefillItem;
                }
            }
        }
    }

    // Listens to foodItems list, and drag whatever is still in said list
    void DragFood()
    {
        // Emulate a Manual For
        for (int list_size = foodItems.Count, i = 0; i < list_size; i++)
        {
            // The list length is read once before the loop. A destroyed entry, which Unity reports
            // as null, is removed and the pass ends there because RemoveAt shifts the later items;
            // the rest are handled on the next frame.
            tk2dUIItem tmp = foodItems[i];

            // If the GameObject doesn't exist anymore
            if (tmp == null)
            {
                foodItems.RemoveAt(i);
                break;
            }
            // Get the FoodItem script
            FoodItem oFI = tmp.GetComponent<FoodItem>();
            // Check if it's down
            if (oFI.isDown)
            {
                // Check what state it's in
                if (oFI.status == global::FoodItem.FoodStatus.EdibleDrag)
                {
                    // EdibleDrag: the dish follows the finger at its grab offset and keeps its z.
                    // Each frame the plates are tested in Plates order, and the first one within
                    // snapFood whose Capacity plus the dish's Size fits within MaxCapacity takes
                    // the dish.
                    Camera cam = transform.Find("tk2dCamera").camera;
                    // Calculate where to move the Food
                    Vector3 moveTo = cam.ScreenToWorldPoint(tmp.Touch.position) - oFI.DragOffset;
                    // Lock the Z axis
                    moveTo.z = tmp.transform.position.z;
                    // Move to the New Position
                    tmp.transform.position = moveTo;

                    // Check Distance to all the plates
                    foreach (Transform t in Plates)
                    {
                        StoreValues storeObj = t.GetComponent<StoreValues>();
                        // If something is close enough and the plate has room
                        if (Vector2.Distance(t.position, tmp.transform.position) < snapFood
                            && storeObj.Capacity + oFI.Size <= storeObj.MaxCapacity)
                        {
                            // Emulate pony size
                            storeObj.Capacity += oFI.Size;
                            // Capacity was raised before the full test below, so a dish that
                            // exactly fills the plate plays VO 11. For example, Capacity 2, Size 1
                            // and MaxCapacity 3 give 3, which passes the fit test (3 <= 3) and
                            // then the full test (3 >= 3). With MaxCapacity 4 the same dish plays
                            // VO 05 instead.
                            oFI.values = storeObj;
                            oFI.values.AddPlace(tmp.transform);

                            // Play sound
                            SoundManager.PlaySound("sfx34_food_plate");
                            // Either Eat or Decline
                            if (storeObj.Capacity >= storeObj.MaxCapacity)
                            {
                                SpeechBubbleUIManager.instance.PlayVO(storeObj.Slot, "11");
                            }
                            else
                                SpeechBubbleUIManager.instance.PlayVO(storeObj.Slot, "05");

                            // Reparenting the dish to the plate and switching it to EdibleEat ends
                            // the drag. While the dish stays EdibleEat, a later press calls Eat
                            // instead of dragging it. The break stops the scan so each dish lands
                            // on only one plate.
                            tmp.transform.parent = t;
                            oFI.isDown = false;
                            oFI.status = global::FoodItem.FoodStatus.EdibleEat;
                            oFI.Move(true);
                            break;
                        }
                    }
                }
                else if (oFI.status == global::FoodItem.FoodStatus.EdibleEat)
                {
                    // A press on a dish resting on a plate calls Eat and clears isDown at once, so
                    // one press produces one Eat call.
                    oFI.Eat();
                    oFI.isDown = false;
                }
                else if (oFI.status == global::FoodItem.FoodStatus.Pour)
                {
                    // Flip Object depends on which side it's on
                    Camera cam = transform.Find("tk2dCamera").camera;
                    Vector3 objPos = cam.WorldToScreenPoint(tmp.transform.position);

                    if (objPos.x > Screen.width * 0.5f)
                        tmp.transform.localScale = new Vector3(-1f, 1f, 1f);
                    else
                        tmp.transform.localScale = new Vector3(1f, 1f, 1f);

                    // Calculate where to move the Object
                    Vector3 moveTo = cam.ScreenToWorldPoint(tmp.Touch.position) - oFI.DragOffset;
                    moveTo.z = -50f; // Not really hardcoded, this is the Z offset

                    // A cup is chosen by the raw finger target (the touch point minus DragOffset),
                    // not by the item's lagging position, so the snap responds as soon as the
                    // finger nears a cup.
                    bool hasMoved = false;
                    // Check Distance to all the cups
                    foreach (Transform t in Cups)
                    {
                        // If something is close enough, do something
                        if (Vector2.Distance(t.position, cam.ScreenToWorldPoint(tmp.Touch.position) - oFI.DragOffset) < snapPour)
                        {
                            // Magic Math stuffs
                            Vector3 DistVec = oFI.PourOffset.position - oFI.transform.position;
                            // MoveVec places the item so that its PourOffset point, not its
                            // origin, lands on the cup. If PourOffset is 40 units right of and 60
                            // above the origin and the cup is at (100, 0), the item heads toward
                            // (60, -60). A Lerp factor of 20 times deltaTime closes about a third
                            // of the gap per frame at 60 fps.
                            Vector3 MoveVec = t.position - DistVec;
                            // Smoothly Anchor Object to the Cup
                            tmp.transform.position = Vector3.Lerp(tmp.transform.position,
                                new Vector3(MoveVec.x, MoveVec.y, tmp.transform.position.z), Time.deltaTime * 20f);

                            // Call the Pour function
                            oFI.Pour(t);
                            hasMoved = true;
                            break;
                        }
                    }

                    // Away from every cup, the item eases toward the finger at 15 times deltaTime
                    // but stays put while isPouring is true. UnPour is called on every frame the
                    // item is not over a cup.
                    if (!hasMoved)
                    {
                        // Smoothly Move Object, don't pour
                        if (!oFI.isPouring)
                            tmp.transform.position = Vector3.Lerp(tmp.transform.position, moveTo, Time.deltaTime * 15f);

                        oFI.UnPour();
                    }
                }
                else if (oFI.status == global::FoodItem.FoodStatus.PourLadel)
                {
                    // Flip Object depends on which side it's on
                    Camera cam = transform.Find("tk2dCamera").camera;
                    // PourLadel differs from Pour in three ways. It flips past 60% of the screen
                    // width instead of half. It aims with a fixed PourOrigin of (80, 70), mirrored
                    // by the flip to (-80, 70), instead of the grab offset. It snaps within
                    // snapPourLadel.
                    Vector3 objPos = cam.WorldToScreenPoint(tmp.transform.position);

                    if (objPos.x > Screen.width * 0.6f)
                        tmp.transform.localScale = new Vector3(-1f, 1f, 1f);
                    else
                        tmp.transform.localScale = new Vector3(1f, 1f, 1f);

                    // Calculate where to move the Object
                    Vector3 PourOrigin = new Vector3(80f * tmp.transform.localScale.x, 70f, 0f);
                    Vector3 moveTo = cam.ScreenToWorldPoint(tmp.Touch.position) - PourOrigin;
                    moveTo.z = -50f; // Not really hardcoded, this is the Z offset

                    bool hasMoved = false;
                    // Check Distance to all the cups
                    foreach (Transform t in Cups)
                    {
                        // If something is close enough, do something
                        if (Vector2.Distance(t.position, cam.ScreenToWorldPoint(tmp.Touch.position) - PourOrigin) < snapPourLadel)
                        {
                            // Magic Math stuffs
                            Vector3 DistVec = oFI.PourOffset.position - oFI.transform.position;
                            Vector3 MoveVec = t.position - DistVec;
                            // Smoothly Anchor Object to the Cup
                            tmp.transform.position = Vector3.Lerp(tmp.transform.position,
                                new Vector3(MoveVec.x, MoveVec.y, tmp.transform.position.z), Time.deltaTime * 20f);

                            // Call the Pour function
                            oFI.PourLadel(t);
                            hasMoved = true;
                            break;
                        }
                    }

                    if (!hasMoved)
                    {
                        // Smoothly Move Object, don't pour
                        if (!oFI.isPouring)
                            tmp.transform.position = Vector3.Lerp(tmp.transform.position, moveTo, Time.deltaTime * 15f);

                        oFI.UnPourLadel();
                    }
                }
            }
        }
    }

    // Listens to dragItems list, and drag whatever is still in said list
    void DragPlates()
    {
        // Foreach object in our drag list
        foreach (tk2dUIItem tmp in dragItems)
        {
            // Get the StoreValues script
            StoreValues oValues = tmp.GetComponent<StoreValues>();

            // Check if it's down
            if (oValues.isDown)
            {
                // Calculate where to move the Item
                Camera cam = transform.Find("tk2dCamera").camera;
                // The plate follows the finger at its grab offset with z unchanged and is tested
                // against every hotzone in order; the first hotzone within snapPlate that no plate
                // already uses as its home takes it.
                Vector3 moveTo = cam.ScreenToWorldPoint(tmp.Touch.position) - oValues.DragOffset;
                // Lock the Z axis
                moveTo.z = tmp.transform.position.z;
                // Move to the New Position
                tmp.transform.position = moveTo;

                // Check Distance to all the hotzones
                foreach (Transform t in Hotzones)
                {
                    // If something is close enough
                    if (Vector2.Distance(t.position, tmp.transform.position) < snapPlate && !HotzoneTaken(t))
                    {
                        // Fade out the glow
                        tk2dSprite Guide = t.GetComponent<tk2dSprite>();
                        // The taken hotzone's guide sprite fades to alpha 0 over 0.5 s.
                        DOTween.ToAlpha(() => Guide.color, x => Guide.color = x, 0f, 0.5f).SetEase(Ease.OutQuad);

                        // Snap to position
                        oValues.HomePosition = t.position;
                        // Clearing isDown and removing both handlers locks the plate so it cannot
                        // be grabbed again. Its new HomePosition is what HotzoneTaken uses to mark
                        // this hotzone as taken.
                        oValues.isDown = false;
                        tmp.transform.DOMove(oValues.HomePosition, 0.5f).SetEase(Ease.OutQuad);
                        // Remove extra listeners now
                        tmp.OnDownUIItem -= HandleItemDown;
                        tmp.OnReleaseUIItem -= HandleItemUp;
                        // Play sound
                        SoundManager.PlaySound("sfx21_plate_place");
                        // Manually modify the StoreValue
                        switch (t.name)
                        {
                            // The hotzone's name maps to seat slot 0 to 3 and to the speech bubble
                            // set up for this plate's player. A hotzone with any other name leaves
                            // Slot unchanged and sets up no bubble, yet it still counts toward
                            // platesLocked below.
                            case "PlateGuideUL":
                                oValues.Slot = 0;
                                SpeechBubbleUIManager.instance.SetupSpeechBubble(0, oValues.Pony);
                                SpeechBubbleUIManager.instance.PlayVO(0, "03");
                                break;
                            case "PlateGuideUR":
                                oValues.Slot = 1;
                                SpeechBubbleUIManager.instance.SetupSpeechBubble(1, oValues.Pony);
                                SpeechBubbleUIManager.instance.PlayVO(1, "03");
                                break;
                            case "PlateGuideLL":
                                oValues.Slot = 2;
                                SpeechBubbleUIManager.instance.SetupSpeechBubble(2, oValues.Pony);
                                SpeechBubbleUIManager.instance.PlayVO(2, "03");
                                break;
                            case "PlateGuideLR":
                                oValues.Slot = 3;
                                SpeechBubbleUIManager.instance.SetupSpeechBubble(3, oValues.Pony);
                                SpeechBubbleUIManager.instance.PlayVO(3, "03");
                                break;
                        }
                        // Count Locked Plates
                        platesLocked++;
                        // The fourth snapped plate highlights the add button and subscribes
                        // OpenAddItem, which starts the item picks.
                        if (platesLocked >= 4)
                        {
                            HighlightManager.instance.AddHighlight(AddItem.gameObject, 1f, Vector2.zero, 0);
                            AddItem.OnClickUIItem += OpenAddItem;
                        }
                        break;
                    }
                }
            }
        }
    }

    // Reused handle function for item dragging
    protected virtual void HandleItemDown(tk2dUIItem clickedItem)
    {
        // Killing the tweens on the transform stops a return-home or snap tween that would
        // otherwise fight the drag.
        DOTween.Kill(clickedItem.transform);
        // Calculate Drag Offset
        Camera cam = transform.Find("tk2dCamera").camera;
        // DragOffset is the touch point minus the item's position, so the grabbed spot stays under
        // the finger: touching 30 units right of the centre keeps the centre 30 units left of the
        // finger while dragging.
        Vector3 clicked = cam.ScreenToWorldPoint(clickedItem.Touch.position);
        // Check if it's a plate
        if (clickedItem.GetComponent<StoreValues>())
        {
            HighlightManager.instance.RemoveHighlight(clickedItem.gameObject);
            clickedItem.GetComponent<StoreValues>().DragOffset = clicked - clickedItem.transform.position;
            clickedItem.GetComponent<StoreValues>().isDown = true;
        }
        // Check if it's food
        if (clickedItem.GetComponent<FoodItem>())
        {
            // CheckMorph runs before the status test, so Drink Taps counts the status as it stands
            // after CheckMorph.
            clickedItem.GetComponent<FoodItem>().CheckMorph();
            clickedItem.GetComponent<FoodItem>().DragOffset = clicked - clickedItem.transform.position;
            clickedItem.GetComponent<FoodItem>().isDown = true;
            if (clickedItem.GetComponent<FoodItem>().status == global::FoodItem.FoodStatus.Pour
                || clickedItem.GetComponent<FoodItem>().status == global::FoodItem.FoodStatus.PourLadel)
            {
                MainController.instance.TableTrackingData["Drink Taps"]++;
            }
        }
    }

    /// <summary>
    /// A function thats called after you let go of a ui item.
    /// </summary>
    /// <param name='clickedItem'>
    /// Clicked item.
    /// </param>
    protected virtual void HandleItemUp(tk2dUIItem clickedItem)
    {
        // Check if it's a plate
        if (clickedItem.GetComponent<StoreValues>())
        {
            // A plate released away from a hotzone tweens back to HomePosition, its place in the
            // stack. Snapped plates never reach this code because their handlers are removed.
            clickedItem.GetComponent<StoreValues>().isDown = false;
            // Perform Basic Move
            clickedItem.transform.DOMove(clickedItem.GetComponent<StoreValues>().HomePosition, 0.5f).SetEase(Ease.OutQuad);
        }
        // Check if it's food
        if (clickedItem.GetComponent<FoodItem>())
        {
            clickedItem.GetComponent<FoodItem>().isDown = false;
            // On release, every dish is moved with Move(false), any pour or ladle pour is stopped,
            // and CheckUnMorph runs, whatever the item's status.
            clickedItem.GetComponent<FoodItem>().Move(false);
            clickedItem.GetComponent<FoodItem>().UnPour();
            clickedItem.GetComponent<FoodItem>().UnPourLadel();
            clickedItem.GetComponent<FoodItem>().CheckUnMorph();
        }
    }

    /// <summary>
    /// Opens a food-only runner to refill the dish whose Icon was clicked. While another runner
    /// exists the click is ignored and the handler stays subscribed. Otherwise the handler
    /// unsubscribes itself, and the icon's parent dish becomes AddTarget for ReplaceFood.
    /// </summary>
    void OpenRefillItem(tk2dUIItem clickedItem)
    {
        if (tablerunner != null)
            return;

        HighlightManager.instance.RemoveHighlight(clickedItem.gameObject);
        clickedItem.OnClickUIItem -= OpenRefillItem;
        AddTarget = clickedItem.transform.parent;
        SoundManager.PlaySound("sfx22_add_foods");
        CreateTableRunner(clickedItem, true);
    }

    /// <summary>
    /// Opens the runner for the next pick from the add button, and ignores the click while a runner
    /// exists. EnableAddItem subscribes this handler again after each close while fewer than four
    /// items have been picked.
    /// </summary>
    void OpenAddItem(tk2dUIItem clickedItem)
    {
        if(tablerunner != null)
            return;

        HighlightManager.instance.RemoveHighlight(AddItem.gameObject);
        AddItem.OnClickUIItem -= OpenAddItem;
        SoundManager.PlaySound("sfx22_add_foods");
        CreateTableRunner(clickedItem);
    }

    /// <summary>
    /// Builds and animates the pick menu. It spawns the food or drink choices into Container and
    /// sizes the frame from their count, with at most 6 per row. Starting from the clicked button,
    /// it scales the runner open while moving it to the screen centre, and widens it after one
    /// animTime. Each choice pops in after two animTimes, 0.1 s apart within a row.
    /// </summary>
    void CreateTableRunner(tk2dUIItem clickedItem, bool replaceFood = false)
    {
        tablerunner = Instantiate(TableRunner) as GameObject;
        tablerunner.name = "Table Runner";
        tablerunner.transform.position = new Vector3(clickedItem.transform.position.x,
            clickedItem.transform.position.y, -64f);

        Transform Container = tablerunner.transform.Find("Container");
        Transform Left = tablerunner.transform.Find("Left");
        Transform Right = tablerunner.transform.Find("Right");

        tk2dSlicedSprite SprRunLeft = tablerunner.transform.Find("Left").GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite SprRunRight = tablerunner.transform.Find("Right").GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite BG = tablerunner.transform.Find("BG").GetComponent<tk2dSlicedSprite>();

        tk2dTiledSprite TopStitch = tablerunner.transform.Find("BG").Find("TopStitch").GetComponent<tk2dTiledSprite>();
        tk2dTiledSprite BottomStitch = tablerunner.transform.Find("BG").Find("BottomStitch").GetComponent<tk2dTiledSprite>();
        tk2dSprite LeftTop = Left.Find("TopStitch").GetComponent<tk2dSprite>();
        tk2dSprite LeftBottom = Left.Find("BottomStitch").GetComponent<tk2dSprite>();
        tk2dSprite RightTop = Right.Find("TopStitch").GetComponent<tk2dSprite>();
        tk2dSprite RightBottom = Right.Find("BottomStitch").GetComponent<tk2dSprite>();

        Transform Shadow = tablerunner.transform.Find("Shadow");

        // Color the stitches
        TopStitch.color = SaveManager.CharacterSecondaryColors[HostPony];
        // All six stitch pieces take the host's secondary color, so that lookup must contain
        // HostPony.
        BottomStitch.color = SaveManager.CharacterSecondaryColors[HostPony];
        LeftTop.color = SaveManager.CharacterSecondaryColors[HostPony];
        LeftBottom.color = SaveManager.CharacterSecondaryColors[HostPony];
        RightTop.color = SaveManager.CharacterSecondaryColors[HostPony];
        RightBottom.color = SaveManager.CharacterSecondaryColors[HostPony];

        int MaxList = 6;
        int TotalList = 0;

        // When the runner opens for pick 3 or 4, itemsAdded is still 2 or 3, so drinks are shown;
        // picks 1 and 2 and every refill show food.
        if (itemsAdded >= 2 && !replaceFood)
            TotalList = SpawnDrink(Container);
        else
            TotalList = SpawnFood(Container, replaceFood);

        // Row is the number of items per row and Column the number of rows. With 8 choices: Row 6,
        // Column ceil(8 / 6) = 2, TotalWidth 1860, TotalHeight 750 and TotalSpan 720. With 4
        // choices: Row 4, Column 1, TotalWidth 1240.
        int Column = 1;
        int Row = TotalList;
        int shiftPoint = MaxList;

        if (TotalList >= MaxList)
        {
            Row = shiftPoint;
            Column = Mathf.CeilToInt((float)TotalList / (float)shiftPoint);
        }

        float TotalWidth = 310f * Row;
        float TotalHeight = 375 * Column;
        float TotalSpan = TotalHeight - 30f;

        // The end pieces take the full height, and the BG takes TotalSpan, 30 less. The BG
        // stitches sit 18 units inside its edges, so for TotalSpan 720 they are at y 342 and -342.
        SprRunLeft.dimensions = new Vector2(SprRunLeft.dimensions.x, TotalHeight);
        SprRunRight.dimensions = new Vector2(SprRunRight.dimensions.x, TotalHeight);

        BG.dimensions = new Vector2(BG.dimensions.x, TotalSpan);
        TopStitch.transform.localPosition = new Vector3(TopStitch.transform.localPosition.x,
            TotalSpan * 0.5f - 18f, TopStitch.transform.localPosition.z);
        BottomStitch.transform.localPosition = new Vector3(BottomStitch.transform.localPosition.x,
            -(TotalSpan * 0.5f - 18f), BottomStitch.transform.localPosition.z);

        // The end-piece stitches sit 43 units below the top and 28 above the bottom, so for
        // TotalHeight 750 they are at y 332 and -347.
        LeftTop.transform.localPosition = new Vector3(LeftTop.transform.localPosition.x,
            TotalHeight * 0.5f - 43, LeftTop.transform.localPosition.z);
        LeftBottom.transform.localPosition = new Vector3(LeftBottom.transform.localPosition.x,
            -(TotalHeight * 0.5f - 28), LeftBottom.transform.localPosition.z);

        RightTop.transform.localPosition = new Vector3(RightTop.transform.localPosition.x,
            TotalHeight * 0.5f - 43, RightTop.transform.localPosition.z);
        RightBottom.transform.localPosition = new Vector3(RightBottom.transform.localPosition.x,
            -(TotalHeight * 0.5f - 28), RightBottom.transform.localPosition.z);

        // Stretch the shadow, proper
        float SmallerScaleX = 0.08417509f;
        // The shadow starts at a narrow x scale and a y scale of TotalSpan / 694, e.g. 720 / 694 ≈
        // 1.04. It later widens to TotalWidth / 1188, e.g. 1860 / 1188 ≈ 1.57.
        float BiggerScaleY = (TotalSpan / 694f);
        Shadow.localScale = new Vector3(SmallerScaleX, BiggerScaleY, 1f);

        float animTime = 0.25f;

        // Setup new scale
        tablerunner.transform.localScale = new Vector3(1f, 0f, 1f);
        // Kill the fade first
        DOTween.Kill(Fade.color);
        // Any fade tween still running on the overlay has just been killed, so a closing fade
        // cannot override this one as it tweens up to alpha 0.75.
        Fade.gameObject.SetActive(true);
        DOTween.ToAlpha(() => Fade.color, x => Fade.color = x, 0.75f, animTime).SetEase(Ease.OutCubic);
        tablerunner.transform.DOScale(Vector3.one, animTime).SetEase(Ease.OutBack);
        tablerunner.transform.DOMove(new Vector3(0f, 0f, tablerunner.transform.position.z), animTime).SetEase(Ease.OutCubic);
        // Phase two starts after one animTime: the end pieces slide out to plus and minus half of
        // TotalWidth, e.g. ±930 for width 1860, while the BG and both stitches widen to
        // TotalWidth.
        Left.DOLocalMoveX(-TotalWidth * 0.5f, animTime).SetDelay(animTime).SetEase(Ease.OutCubic);
        Right.DOLocalMoveX(TotalWidth * 0.5f, animTime).SetDelay(animTime).SetEase(Ease.OutCubic);
        DOTween.To(() => BG.dimensions, x => BG.dimensions = x,
            new Vector2(TotalWidth, BG.dimensions.y), animTime).SetDelay(animTime).SetEase(Ease.OutCubic);
        DOTween.To(() => TopStitch.dimensions, x => TopStitch.dimensions = x,
            new Vector2(TotalWidth, TopStitch.dimensions.y), animTime).SetDelay(animTime).SetEase(Ease.OutCubic);
        DOTween.To(() => BottomStitch.dimensions, x => BottomStitch.dimensions = x,
            new Vector2(TotalWidth, BottomStitch.dimensions.y), animTime).SetDelay(animTime).SetEase(Ease.OutCubic);

        float ShadowEndScale = TotalWidth / 1188f;
        // Shadow
        Shadow.DOScaleX(ShadowEndScale, animTime).SetDelay(animTime).SetEase(Ease.OutCubic);

        // Move the Container Horizontally
        float OffsetX = 280f;
        float OffsetY = 300f;
        float OffsetVertical = 0f;

        float TotalShift = 0f;
        // CenterX and CenterY are half the span of the item grid and are used at the end to centre
        // it. With 8 choices, CenterX is (6 - 1) × 280 × 0.5 = 700 and CenterY is (2 - 1) × 300 ×
        // 0.5 = 150.
        float CenterX = (Row - 1) * OffsetX * 0.5f;
        float CenterY = (Column - 1) * OffsetY * 0.5f;
        // Show the items within the container
        int LX = 0;
        // OffList counts the choices not yet placed. When a row fills and the next row is short,
        // TotalShift grows by half the gap that row leaves, which centres it. With 8 choices the
        // first row runs from x 0 to 1400. OffList is then 2, so TotalShift is 280 × (6 - 2) × 0.5
        // = 560, and the last two choices sit at x 560 and 840, y -300.
        int OffList = Container.childCount;
        // Get the children of the Container
        foreach (Transform child in Container)
        {
            // Kill any existing Tweens
            DOTween.Kill(child);
            // Tween Scale back to normal
            child.DOScale(Vector3.one * 0.6f, animTime).SetDelay(animTime * 2f + (LX * 0.1f)).SetEase(Ease.OutBack);
            // Set basic position
            child.localPosition = new Vector3(OffsetX * LX + TotalShift, OffsetVertical, -1f);
            LX++;
            OffList--;
            if (LX >= shiftPoint)
            {
                OffsetVertical += -OffsetY;
                LX = 0;
                if (shiftPoint - OffList >= 0)
                    TotalShift += OffsetX * (shiftPoint - OffList) * 0.5f;
            }
        }

        // Shifting the Container by (-CenterX, CenterY) centres the grid on the runner. With 8
        // choices, row one spans x -700 to 700 at y 150, and row two spans x -140 to 140 at y
        // -150.
        Container.localPosition += new Vector3(-CenterX, CenterY, 0f);
    }

    /// <summary>
    /// Reverses the runner animation over three animTimes (0.75 s). The choices shrink and lose
    /// both click handlers, the frame narrows to width 100 after one animTime, and the runner
    /// flattens after two. The fade-out then ends with DestroyTable when ignoreAdd is true, or
    /// EnableAddItem otherwise. Returns at once when no runner is open.
    /// </summary>
    void CloseAddItem(bool ignoreAdd = false)
    {
        if(tablerunner == null)
            return;

        Transform Container = tablerunner.transform.Find("Container");
        Transform Left = tablerunner.transform.Find("Left");
        Transform Right = tablerunner.transform.Find("Right");

        tk2dSlicedSprite SprRunLeft = tablerunner.transform.Find("Left").GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite SprRunRight = tablerunner.transform.Find("Right").GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite BG = tablerunner.transform.Find("BG").GetComponent<tk2dSlicedSprite>();

        tk2dTiledSprite TopStitch = tablerunner.transform.Find("BG").Find("TopStitch").GetComponent<tk2dTiledSprite>();
        tk2dTiledSprite BottomStitch = tablerunner.transform.Find("BG").Find("BottomStitch").GetComponent<tk2dTiledSprite>();

        Transform Shadow = tablerunner.transform.Find("Shadow");

        float animTime = 0.25f;

        // Get the children of the Container
        foreach (Transform child in Container)
        {
            // Both handlers are removed because a runner's choices carry either ChooseFood or
            // ReplaceFood depending on how it was opened, and this way no choice can be picked
            // while the runner closes.
            child.GetComponent<tk2dUIItem>().OnClickUIItem -= ChooseFood;
            child.GetComponent<tk2dUIItem>().OnClickUIItem -= ReplaceFood;
            DOTween.Kill(child);
            // Tween Scale
            child.DOScale(Vector3.zero, animTime).SetEase(Ease.InBack);
        }

        float TotalWidth = 100f;
        Left.DOLocalMoveX(-TotalWidth * 0.5f, animTime).SetDelay(animTime).SetEase(Ease.OutCubic);
        Right.DOLocalMoveX(TotalWidth * 0.5f, animTime).SetDelay(animTime).SetEase(Ease.OutCubic);
        DOTween.To(() => BG.dimensions, x => BG.dimensions = x,
            new Vector2(TotalWidth, BG.dimensions.y), animTime).SetDelay(animTime).SetEase(Ease.OutCubic);
        DOTween.To(() => TopStitch.dimensions, x => TopStitch.dimensions = x,
            new Vector2(TotalWidth, TopStitch.dimensions.y), animTime).SetDelay(animTime).SetEase(Ease.OutCubic);
        DOTween.To(() => BottomStitch.dimensions, x => BottomStitch.dimensions = x,
            new Vector2(TotalWidth, BottomStitch.dimensions.y), animTime).SetDelay(animTime).SetEase(Ease.OutCubic);

        // The same x scale the shadow starts at in CreateTableRunner.
        float ShadowEndScale = 0.08417509f;
        // Shadow
        Shadow.DOScaleX(ShadowEndScale, animTime).SetDelay(animTime).SetEase(Ease.OutCubic);

        tablerunner.transform.DOScale(new Vector3(1f, 0f, 1f), animTime).SetDelay(animTime * 2f).SetEase(Ease.InBack);

        DOTween.Kill(Fade.color);
        Fade.gameObject.SetActive(true);
        if (ignoreAdd)
            DOTween.ToAlpha(() => Fade.color, x => Fade.color = x, 0f, animTime).SetDelay(animTime * 2f).SetEase(Ease.OutCubic).OnComplete(DestroyTable);
        else
            DOTween.ToAlpha(() => Fade.color, x => Fade.color = x, 0f, animTime).SetDelay(animTime * 2f).SetEase(Ease.OutCubic).OnComplete(EnableAddItem);
    }

    /// <summary>
    /// Ends a refill or the 60-second forced close: it hides Fade and clears the runner field
    /// without touching the add button.
    /// </summary>
    void DestroyTable()
    {
        Fade.gameObject.SetActive(false);
        Destroy(tablerunner);
        tablerunner = null;
    }

    /// <summary>
    /// Ends a close after a pick: it clears the runner field and, while fewer than four items have
    /// been picked, highlights the add button again.
    /// </summary>
    void EnableAddItem()
    {
        Fade.gameObject.SetActive(false);
        Destroy(tablerunner);
        tablerunner = null;

        // ChooseFood counts the pick right after calling CloseAddItem, and this callback runs
        // about 0.75 s later, so after the fourth pick itemsAdded is already 4 here and the button
        // stays off. OpenAddItem is removed before it is added so it is never subscribed twice.
        if (itemsAdded < 4)
        {
            HighlightManager.instance.AddHighlight(AddItem.gameObject, 1f, Vector2.zero, 0);
            AddItem.OnClickUIItem -= OpenAddItem;
            AddItem.OnClickUIItem += OpenAddItem;
        }
    }

    /// <summary>
    /// A hotzone counts as taken when some plate's HomePosition equals its position, compared with
    /// Unity's approximate Vector3 equality. Snapping in DragPlates is what sets HomePosition to a
    /// hotzone's position.
    /// </summary>
    private bool HotzoneTaken(Transform zone)
    {
        foreach (Transform p in Plates)
            if (p.GetComponent<StoreValues>().HomePosition == zone.position)
                return true;
        return false;
    }
		
		/// <summary>
		/// Builds the sorted choice list for a runner. It adds the unlocked names from the Common
		/// manifest, then the unlocked names from the host's manifest, then any of the season's
		/// listed Food or Drinks items not already present, whether unlocked or not. type must be
		/// Food or Drinks for the season items to apply.
		/// </summary>
		List<string> CreateChoosePool(string type)
		{
			List<string> spawnList = new List<string>();
			List<string> manifestList = new List<string>();
			
			manifestList = new List<string>(SaveManager.GetItemManifest("Common", type));
			foreach (string manifest in manifestList)
			{
				if(SaveManager.GetItemUnlocked(manifest))
					spawnList.Add(manifest);
			}
			
			// Only the season step checks Contains, so a name found in both manifests is listed
			// twice.
			manifestList = new List<string>(SaveManager.GetItemManifest(HostPony, type));
			foreach (string manifest in manifestList)
			{
				if(SaveManager.GetItemUnlocked(manifest))
					spawnList.Add(manifest);
			}
				
			if(MainController.instance.CalendarSeason == 1)
			{
				// Each has at least 1 exclusive, add that
				if(type == "Food")
					foreach (string item in SaveManager.FoodItems)
					{
						if(!spawnList.Contains(item))
							spawnList.Add(item);
					}
				else if(type == "Drinks")
					foreach (string item in SaveManager.DrinkItems)
					{
						if(!spawnList.Contains(item))
							spawnList.Add(item);
					}
			}
			else if(MainController.instance.CalendarSeason == 2)
			{
				// Each has at least 1 exclusive, add that
				if(type == "Food")
					foreach (string item in SaveManager.FoodItems_Season2)
					{
						if(!spawnList.Contains(item))
							spawnList.Add(item);
					}
				else if(type == "Drinks")
					foreach (string item in SaveManager.DrinkItems_Season2)
					{
						if(!spawnList.Contains(item))
							spawnList.Add(item);
					}
			}
			
			// Sorting with the default string comparer gives the runner an alphabetical order that
			// does not depend on manifest order.
			spawnList.Sort();
			return spawnList;
		}

    /// <summary>
    /// Fills the runner Container with one choice per pool name and returns how many it made. Each
    /// choice is a FoodItem holder at zero scale, which CreateTableRunner tweens to 0.6, and it
    /// holds the item prefab from Items/&lt;prefix&gt;/Food/&lt;name&gt;. Clicks go to ReplaceFood
    /// for a refill and to ChooseFood otherwise.
    /// </summary>
    int SpawnFood(Transform Container, bool replaceFood = false)
    {
		List<string> spawnList = CreateChoosePool("Food");
		
        int TotalList = spawnList.Count;

        int itemSpawn = 0;
        foreach (string s in spawnList)
        {
                // This is the base item
                GameObject go = Instantiate(FoodItem) as GameObject;
                go.name = "FoodItem";
                // Setup Container
                go.transform.parent = Container;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.zero;
            // The holder's shadow is faded to alpha 0.1 inside the runner.
            go.transform.Find("Shadow").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.1f);

                if (replaceFood)
                    go.GetComponent<tk2dUIItem>().OnClickUIItem += ReplaceFood;
                else
                    go.GetComponent<tk2dUIItem>().OnClickUIItem += ChooseFood;

                // Load Food/Drink Item
                string fkStr = s;
                // The prefix before the first underscore names the folder, so X_Pie loads
                // Items/X/Food/X_Pie.
                string cat = fkStr.Split('_')[0];

                GameObject actualItem = Instantiate(Resources.Load("Items/" + cat + "/Food/" + fkStr)) as GameObject;
                actualItem.name = fkStr;
                // Set it as a child
                actualItem.transform.parent = go.transform;
                // Setup Position
                actualItem.transform.localPosition = Vector3.zero;
                // Make Sure Scale is 1
                actualItem.transform.localScale = Vector3.one;

                // Mark unseen items as new
                if (SaveManager.GetItemSeen(fkStr) == 0)
                {
                    // A choice never seen before gets a New badge; ChooseFood and ReplaceFood
                    // delete the badge from the placed copy after marking the item seen.
                    GameObject newGO = Instantiate(NewIcon) as GameObject;
                    newGO.name = "New";
                    newGO.transform.parent = actualItem.transform;
                    newGO.transform.localPosition = new Vector3(125f, -125f, -10f);
                    newGO.transform.localScale = Vector3.one * 1.4f;
                }

                // Make special items special
                if (SaveManager.CheckSpecialItem(fkStr))
                {
                    // Special items get a dimmed Special-Frill behind them at z 1.1; the placed
                    // copy drops it as well.
                    GameObject frillGO = new GameObject("Frill");
                    frillGO.transform.parent = go.transform;
                    frillGO.transform.localPosition = new Vector3(0f, 0f, 1.1f);
                    frillGO.transform.localScale = Vector3.one * 1.45f;
                    tk2dSprite spr = frillGO.AddComponent<tk2dSprite>();
                    spr.SetSprite(TableSharedCollection, "Special-Frill");
                    spr.color = new Color(0.75f, 0.75f, 0.75f, 0.55f);
                }

            itemSpawn++;
        }

        return itemSpawn;
    }

    /// <summary>
    /// Works like SpawnFood but for drinks: prefabs come from the Drinks folder, the holder's own
    /// renderer is hidden, and only ChooseFood is hooked, since refills always use SpawnFood.
    /// </summary>
    int SpawnDrink(Transform Container)
    {
			List<string> spawnList = CreateChoosePool("Drinks");
			
        int TotalList = spawnList.Count;

        int itemSpawn = 0;
        foreach (string s in spawnList)
        {
                // This is the base item
                GameObject go = Instantiate(FoodItem) as GameObject;
                go.name = "FoodItem";
                // Setup Container
                go.transform.parent = Container;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.zero;
            go.transform.Find("Shadow").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.1f);
            go.renderer.enabled = false;

            go.GetComponent<tk2dUIItem>().OnClickUIItem += ChooseFood;

                // Load Food/Drink Item
                string fkStr = s;
                string cat = fkStr.Split('_')[0];

                GameObject actualItem = Instantiate(Resources.Load("Items/" + cat + "/Drinks/" + fkStr)) as GameObject;
                actualItem.name = fkStr;
                // Set it as a child
                actualItem.transform.parent = go.transform;
                // Setup Position
                actualItem.transform.localPosition = Vector3.zero;
                // Make Sure Scale is 1
                actualItem.transform.localScale = Vector3.one;

                // Mark unseen items as new
                if (SaveManager.GetItemSeen(fkStr) == 0)
                {
                    GameObject newGO = Instantiate(NewIcon) as GameObject;
                    newGO.name = "New";
                    newGO.transform.parent = actualItem.transform;
                    newGO.transform.localPosition = new Vector3(125f, -125f, -10f);
                    newGO.transform.localScale = Vector3.one * 1.4f;
                }

                // Make special items special
                if (SaveManager.CheckSpecialItem(fkStr))
                {
                    GameObject frillGO = new GameObject("Frill");
                    frillGO.transform.parent = go.transform;
                    frillGO.transform.localPosition = new Vector3(0f, 0f, 1.1f);
                    frillGO.transform.localScale = Vector3.one * 1.45f;
                    tk2dSprite spr = frillGO.AddComponent<tk2dSprite>();
                    spr.SetSprite(TableSharedCollection, "Special-Frill");
                    spr.color = new Color(0.75f, 0.75f, 0.75f, 0.55f);
                }

            itemSpawn++;
        }

        return itemSpawn;
    }

    /// <summary>
    /// Preset layout used outside Host mode. The season's first two food items go to +foodSpacingX
    /// and -foodSpacingX on x, and its first two drinks to +foodSpacingY and -foodSpacingY on y,
    /// the same slots ChooseFood gives picks 1 to 4. Each item is marked seen for the host.
    /// </summary>
    void LoadTable()
    {
        for (int i = 0; i < 4; i++)
        {
            // This is the base item
            GameObject go = Instantiate(FoodItem) as GameObject;
            go.name = "FoodItem";
            // Setup Container
            go.transform.parent = this.Food.transform;
            go.transform.localScale = Vector3.one;
            // Remove The Components
            Destroy(go.GetComponent<tk2dUIItem>());
            // The holder loses its own tk2dUIItem and collider, so only the inner FoodItems,
            // hooked later in StartTable, react to touch; Destroy takes effect at the end of the
            // frame.
            Destroy(go.collider);

            string type = string.Empty;
            string fkStr = string.Empty;

            if (i == 0)
            {
                type = "Food";
                if (MainController.instance.CalendarSeason == 1)
                    fkStr = SaveManager.FoodItems[0];
                else if (MainController.instance.CalendarSeason == 2)
                    fkStr = SaveManager.FoodItems_Season2[0];

                go.transform.localPosition = new Vector3(foodSpacingX, 0f, 0f);
            }
            else if (i == 1)
            {
                type = "Food";
                if (MainController.instance.CalendarSeason == 1)
                    fkStr = SaveManager.FoodItems[1];
                else if (MainController.instance.CalendarSeason == 2)
                    fkStr = SaveManager.FoodItems_Season2[1];

                go.transform.localPosition = new Vector3(-foodSpacingX, 0f, 0f);
            }
            else if (i == 2)
            {
                // Drink holders hide their own renderer, as in SpawnDrink.
                go.renderer.enabled = false;
                type = "Drinks";
                if (MainController.instance.CalendarSeason == 1)
                    fkStr = SaveManager.DrinkItems[0];
                else if (MainController.instance.CalendarSeason == 2)
                    fkStr = SaveManager.DrinkItems_Season2[0];

                // The top drink gets z 10, the same z that ChooseFood gives pick 3.
                go.transform.localPosition = new Vector3(0f, foodSpacingY, 10f);
            }
            else if (i == 3)
            {
                go.renderer.enabled = false;
                type = "Drinks";
                if (MainController.instance.CalendarSeason == 1)
                    fkStr = SaveManager.DrinkItems[1];
                else if (MainController.instance.CalendarSeason == 2)
                    fkStr = SaveManager.DrinkItems_Season2[1];

                go.transform.localPosition = new Vector3(0f, -foodSpacingY, 0f);
            }

            SaveManager.SetItemSeen(HostPony, fkStr, 1, true);

            // Load Food/Drink Item
            string cat = fkStr.Split('_')[0];
            // The path is Items/<prefix>/<type>/<name>, where type is Food or Drinks.
            GameObject actualItem = Instantiate(Resources.Load("Items/" + cat + "/" + type + "/" + fkStr)) as GameObject;
            actualItem.name = fkStr;
            // Set it as a child
            actualItem.transform.parent = go.transform;
            // Setup Position
            actualItem.transform.localPosition = Vector3.zero;
            // Make Sure Scale is 1
            actualItem.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Returns the first direct child whose name contains Food, Drinks or Favors, or null if there
    /// is none. ChooseFood, ReplaceFood and OpenGift pass that child's name to SetItemSeen as the
    /// item id.
    /// </summary>
    Transform FindItem(Transform p)
    {
        foreach (Transform child in p)
        {
            if (child.name.IndexOf("Food") != -1 || child.name.IndexOf("Drinks") != -1 || child.name.IndexOf("Favors") != -1)
                return child;
        }

        return null;
    }

    /// <summary>
    /// Handles a pick from a refill runner. It closes the runner straight to DestroyTable and
    /// clones the chosen holder into Food at the emptied slot's position, at full scale. It then
    /// strips the copy's input and runner decorations, destroys the emptied slot along with its
    /// icon, and hooks the new inner FoodItems for dragging here, because StartTable only hooked
    /// the dishes present when it ran.
    /// </summary>
    void ReplaceFood(tk2dUIItem clickedItem)
    {
        clickedItem.OnClickUIItem -= ReplaceFood;
        CloseAddItem(true);
        CreateStarParticle(clickedItem.transform.position, false, true);
        SoundManager.PlaySound("sfx23_food_pop");

        // Spawn in food
        GameObject newGO = Instantiate(clickedItem.gameObject) as GameObject;
        newGO.name = clickedItem.name;
        // Setup Container
        newGO.transform.parent = Food;
        // OpenRefillItem set AddTarget to the dish whose icon was clicked.
        newGO.transform.position = AddTarget.position;
        newGO.transform.localScale = Vector3.one;
        Destroy(newGO.GetComponent<tk2dUIItem>());
        Destroy(newGO.collider);

        Transform foodFind = FindItem(newGO.transform);

        if (foodFind.collider)
            foodFind.collider.enabled = true;

        // Mark New
        SaveManager.SetItemSeen(HostPony, foodFind.name, 1, true);
        if (foodFind.Find("New"))
            Destroy(foodFind.Find("New").gameObject);

        if (newGO.transform.Find("Frill"))
            Destroy(newGO.transform.Find("Frill").gameObject);

        // Destroying the old slot also removes its Icon, and the new copy takes its place among
        // the children of Food that CheckFood scans.
        Destroy(AddTarget.gameObject);

        foreach (Transform child in newGO.transform)
        {
            // Add events to the foodItems
            foreach (FoodItem fi in child.GetComponentsInChildren<FoodItem>(true))
            {
                tk2dUIItem tmp = fi.GetComponent<tk2dUIItem>();
                tmp.OnDownUIItem += HandleItemDown;
                tmp.OnReleaseUIItem += HandleItemUp;
                fi.LocalHome = fi.transform.localPosition;
                fi.SetUnlocked();
                foodItems.Add(tmp);
            }

            foreach (FoodSplit fs in child.GetComponentsInChildren<FoodSplit>(true))
            {
                fs.SetUnlocked();
            }
        }

        MainController.instance.TableTrackingData["Food Refills"]++;
    }

    /// <summary>
    /// Handles a pick from the add-button runner. It closes the runner through EnableAddItem,
    /// counts the pick, and clones the chosen holder into Food's origin at zero scale. After
    /// popDelay (1.25 s) the copy grows to full scale and moves to the slot for this pick number.
    /// Pick 3 also brings in the cups; pick 4 hides the add button, brings in the gifts and calls
    /// StartTable once its move ends at 1.75 s.
    /// </summary>
    void ChooseFood(tk2dUIItem clickedItem)
    {
        CloseAddItem();
        // The pick is counted after CloseAddItem is called but well before its EnableAddItem
        // callback runs, so that callback sees the new count.
        itemsAdded++;
        CreateStarParticle(clickedItem.transform.position, false, true);
        SoundManager.PlaySound("sfx23_food_pop");

        // Spawn in food
        GameObject newGO = Instantiate(clickedItem.gameObject) as GameObject;
        newGO.name = clickedItem.name;
        // Setup Container
        newGO.transform.parent = Food;
        newGO.transform.localPosition = Vector3.zero;
        newGO.transform.localScale = Vector3.zero;
        Destroy(newGO.GetComponent<tk2dUIItem>());
        Destroy(newGO.collider);

        Transform foodFind = FindItem(newGO.transform);

        if (foodFind.collider)
            foodFind.collider.enabled = true;

        // Mark New
        SaveManager.SetItemSeen(HostPony, foodFind.name, 1, true);
        if (foodFind.Find("New"))
            Destroy(foodFind.Find("New").gameObject);

        if (newGO.transform.Find("Frill"))
            Destroy(newGO.transform.Find("Frill").gameObject);

        float animTime = 0.5f;
        // Move the Food
        float popDelay = 1.25f;
        if (itemsAdded == 1)
            newGO.transform.DOLocalMove(new Vector3(foodSpacingX, 0f, 0f), animTime).SetEase(Ease.OutQuad).SetDelay(popDelay);
        else if (itemsAdded == 2)
            newGO.transform.DOLocalMove(new Vector3(-foodSpacingX, 0f, 0f), animTime).SetEase(Ease.OutQuad).SetDelay(popDelay);
        else if (itemsAdded == 3)
        {
            LoadCups();
            newGO.transform.DOLocalMove(new Vector3(0f, foodSpacingY, 10f), animTime).SetEase(Ease.OutQuad).SetDelay(popDelay);
        }
        else if (itemsAdded == 4)
        {
            FadeAddItem();
            LoadGifts();
            newGO.transform.DOLocalMove(new Vector3(0f, -foodSpacingY, 0f), animTime).SetEase(Ease.OutQuad)
                .SetDelay(popDelay).OnComplete(delegate { StartTable(); });
        }

        // Scale the real food back up
        newGO.transform.DOScale(Vector3.one, animTime).SetEase(Ease.OutQuad).SetDelay(popDelay);
    }

    /// <summary>
    /// Fades the add button and its icon to alpha 0 and then deactivates the button; Start passes
    /// zero duration and delay to hide it at once.
    /// </summary>
    void FadeAddItem(float animTime = 0.5f, float delay = 1.25f)
    {
        tk2dSprite sprite = AddItem.GetComponent<tk2dSprite>();
        tk2dSprite spriteIcon = AddItem.transform.Find("Icon").GetComponent<tk2dSprite>();

        DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0f, animTime).SetEase(Ease.OutQuad).SetDelay(delay).OnComplete(delegate { DisableObject(AddItem.gameObject); });
        DOTween.ToAlpha(() => spriteIcon.color, x => spriteIcon.color = x, 0f, animTime).SetEase(Ease.OutQuad).SetDelay(delay);
    }

    /// <summary>
    /// Activates each cup and grows it from zero with a staggered delay; with the defaults the cups
    /// start at 1.5, 1.6, 1.7 s and so on.
    /// </summary>
    void LoadCups(float animTime = 0.5f, float delay = 1.5f, float delayOffset = 0.1f)
    {
        int delayStep = 0;
        foreach (Transform t in Cups)
        {
            t.localScale = Vector3.zero;
            t.DOScale(Vector3.one, animTime).SetEase(Ease.OutQuad).SetDelay(delay + (delayStep * delayOffset));
            t.gameObject.SetActive(true);
            delayStep++;
        }
    }

    /// <summary>
    /// Activates the gifts at zero scale with their colliders off, starts each gift's timed opening
    /// and subscribes OpenGift.
    /// </summary>
    void LoadGifts()
    {
        int timeStep = 1;
        foreach (Transform t in Gifts)
        {
            t.localScale = Vector3.zero;
            t.gameObject.SetActive(true);
            // The value passed to StartTimedOpen is timeStep × Random.Range(5, 8), whose int upper
            // bound is exclusive, so gift 1 gets 5 to 7, gift 2 gets 10 to 14 and gift 3 gets 15
            // to 21.
            t.collider.enabled = false;

            // These gifts open at different times
            t.GetComponent<Gifts>().StartTimedOpen(timeStep * UnityEngine.Random.Range(5, 8));
            t.GetComponent<tk2dUIItem>().OnClickUIItem += OpenGift;

            timeStep++;
        }
    }

    void OpenGift(tk2dUIItem clickedItem)
    {
        clickedItem.OnClickUIItem -= OpenGift;

        // FindItem looks inside the FavorItem holder that GenerateFavors built to find the favor
        // prefab.
        Transform FavorObj = FindItem(clickedItem.transform.Find("FavorItem"));

        SaveManager.SetItemSeen(HostPony, FavorObj.name, 1, true);

        SoundManager.PlaySound("sfx32_open_gift", true, true, 0f, 1f, 0.5f, true);
        string[] VOWords = new [] { "12", "13" };
        // Random.Range with int bounds excludes the upper bound, so the index is 0 or 1.
        SpeechBubbleUIManager.instance.PlayVO(clickedItem.GetComponent<Gifts>().Slot, VOWords[UnityEngine.Random.Range(0, VOWords.Length)], -1, true);

        // Reveal everything
        tk2dSprite bottom = clickedItem.GetComponent<tk2dSprite>();
        tk2dSprite top = clickedItem.transform.Find("Top").GetComponent<tk2dSprite>();
        Transform favorObj = clickedItem.transform.Find("FavorItem");

        // Move the Top part of the gift only
        top.transform.DOLocalMoveY(150f, 0.5f).SetEase(Ease.OutQuad).SetRelative();
        DOTween.ToAlpha(() => top.color, x => top.color = x, 0f, 0.5f).SetEase(Ease.OutQuad);
        DOTween.ToAlpha(() => bottom.color, x => bottom.color = x, 0f, 0.5f).SetEase(Ease.OutQuad);

        if(top.transform.Find("Icon"))
        {
            tk2dSprite icon = top.transform.Find("Icon").GetComponent<tk2dSprite>();
            DOTween.ToAlpha(() => icon.color, x => icon.color = x, 0f, 0.5f).SetEase(Ease.OutQuad);
        }

        // Reveal and scale the item, then squash it
        favorObj.DOLocalMoveY(50f, 0.5f).SetEase(Ease.OutQuad).SetRelative().SetLoops(2, LoopType.Yoyo);
        favorObj.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuad);

        // Start the confetti particles
        clickedItem.transform.Find("Confetti").GetComponent<ParticleSystem>().Play();
        clickedItem.transform.Find("Confetti2").GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Marks the party as started and hooks every FoodItem under Food for dragging, unlocking them
    /// and any FoodSplit. With animTime above zero, it first plays the host's _04 line, with idle
    /// speech off until the line ends. It then grows the banner and centerpiece after delay, fades
    /// Fade in to alpha 0.75 over half the animTime, and after endDelay fades the banner, text and
    /// Fade out. With animTime 0, it only switches the centerpiece on.
    /// </summary>
    void StartTable(float animTime = 0.5f, float delay = 0.25f, float endDelay = 3f)
    {
        partyStarted = true;

        if(animTime > 0f)
        {
            SpeechEnabled = false;

            // Secondary characters use a clip name with the lower-cased host name both before _04-
            // and after it.
            if(SaveManager.IsSecondaryCharacter(HostPony))
                SoundManager.PlayVoiceOverChain(new string[] { HostPony.ToLower() + "_04-" + HostPony.ToLower() }, HostPony);
            else
                SoundManager.PlayVoiceOverChain(new string[] { HostPony.ToLower() + "_04" }, HostPony);
            
            SoundManager.OnVOFinishCallback += EnableSpeech;
            
            PartyStart.gameObject.SetActive(true);
            PartyStart.transform.localScale = Vector3.zero;
            PartyStart.transform.DOScale(Vector3.one, animTime).SetEase(Ease.OutBack).SetDelay(delay);
            if (centerpieceScales)
            {
                Centerpiece.transform.localScale = Vector3.zero;
                Centerpiece.transform.DOScale(Vector3.one * centerpieceScale, animTime).SetEase(Ease.OutQuad).SetDelay(delay);
            }
            Centerpiece.SetActive(true);
            // Kill anything currently on the fade
            DOTween.Kill(Fade.color);
            Fade.gameObject.SetActive(true);
            // Fade is reset to transparent black so the dim always starts from zero alpha.
            Fade.color = new Color(0f, 0f, 0f, 0f);
            // Fade the background in
            DOTween.ToAlpha(() => Fade.color, x => Fade.color = x, 0.75f, animTime * 0.5f).SetEase(Ease.OutQuad).SetDelay(delay);
            tk2dTextMesh PartyText = PartyStart.transform.Find("PartyText").GetComponent<tk2dTextMesh>();
            SaveManager.SetLocalizedString("data", "table_01", PartyText);

            // Fade the party start in and out
            DOTween.ToAlpha(() => PartyText.color, x => PartyText.color = x, 0f, animTime).SetEase(Ease.OutQuad).SetDelay(endDelay);
            DOTween.ToAlpha(() => PartyStart.color, x => PartyStart.color = x, 0f, animTime).SetEase(Ease.OutQuad).SetDelay(endDelay);
            // Remove the background
            DOTween.ToAlpha(() => Fade.color, x => Fade.color = x, 0f, animTime).SetEase(Ease.OutQuad).SetDelay(endDelay).OnComplete(delegate
            {
                DisableObject(Fade.gameObject);
            });
        }
        else
            this.Centerpiece.SetActive(true);

        // Enable Draggability for the food
        foreach (Transform t in Food)
        {
            // GetComponentsInChildren with true includes inactive objects, so hidden parts of a
            // dish are hooked too.
            foreach (FoodItem fi in t.GetComponentsInChildren<FoodItem>(true))
            {
                tk2dUIItem tmp = fi.GetComponent<tk2dUIItem>();
                tmp.OnDownUIItem += HandleItemDown;
                tmp.OnReleaseUIItem += HandleItemUp;
                fi.LocalHome = fi.transform.localPosition;
                fi.SetUnlocked();
                foodItems.Add(tmp);
            }

            foreach (FoodSplit fs in t.GetComponentsInChildren<FoodSplit>(true))
            {
                fs.SetUnlocked();
            }
        }
    }

    /// <summary>
    /// Used as a tween completion callback to switch an object off.
    /// </summary>
    void DisableObject(GameObject obj)
    {
        obj.SetActive(false);
    }

    /// <summary>
    /// Spawns the large or small star burst at Pos with its z lowered by 100; when ignore is set,
    /// nothing is spawned.
    /// </summary>
    void CreateStarParticle(Vector3 Pos, bool ignore = false, bool small = false)
    {
        if (ignore)
            return;

        GameObject go = null;

        if (!small)
            go = Instantiate(Stars) as GameObject;
        else
            go = Instantiate(StarsSmall) as GameObject;

        Pos.z = Pos.z - 100f;
        go.transform.position = Pos;
    }

    /// <summary>
    /// Public entry point that spawns the crumb dust prefab at pos with its z lowered by 10.
    /// </summary>
    public void CreateCrumbDust(Vector3 pos)
    {
        GameObject go = Instantiate(CrumbDust) as GameObject;
        pos.z = pos.z - 10f;
        go.transform.position = pos;
    }
}
