/*
 * Drives the slide-out party menu shown in each party scene, from its tab button and menu buttons
 * down to the level bar and the confirm popup. Start takes the host from MainController and calls
 * EnableMenu, which records each button's laid-out position, collapses the buttons to the
 * container origin and hooks tk2dUIItem events. Button presses go through HandleClick, which
 * builds a scene name from the host and the calendar season and fades to it. Opening the menu runs
 * a DOTween sequence that ends in OpenCheck. On a first visit, OpenCheck goes on to
 * PlayEarnedAnimation, GainXP, the level bar and item unlocks, and the Animating flag stays set
 * until OpenComplete or CloseComplete clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;

public class PulloutMenu : MonoBehaviour {
    /// <summary>
    /// Prefab cloned by ShowPopup for the go-home confirmation; Popup holds the live clone until
    /// ClosePopup destroys it.
    /// </summary>
    public GameObject PopupConfirm;
    GameObject Popup;

    public enum MenuType {
        Landing,
        Table,
        Game,
        Photo,
    }
    public MenuType TypeOfMenu;

    /// <summary>
    /// open tracks whether the buttons are fanned out; Animating is true from the start of an open
    /// or close until its chain finishes, and while it is set the click handlers ignore input.
    /// </summary>
    [HideInInspector] public bool open = false;
    [HideInInspector] public bool Animating = false;
    /// <summary>
    /// isHidden is the slide-away state used by ShowMenu/HideMenu and is separate from open.
    /// skipHomeConfirm is set by GainXP and makes the Home button leave without the popup.
    /// </summary>
    bool isHidden = false;
    bool skipHomeConfirm = false;

    public ProgressBar Bar;
    public GameObject LevelBar;
    public tk2dSprite Selected;

    public tk2dSlicedSprite VignetteTop;
    public tk2dSlicedSprite VignetteBottom;
    public tk2dSlicedSprite Fade;

    public tk2dUIItem TabButton;
    public tk2dUIItem LandingButton;
    public tk2dUIItem TableButton;
    public tk2dUIItem GameButton;
    public tk2dUIItem CameraButton;
    public tk2dUIItem HomeButton;
    public tk2dUIItem ReplayButton;

    public Transform MenuContainer;

    /// <summary>
    /// Home positions are read from the scene layout in EnableMenu; Out positions are where the
    /// buttons sit while the menu is closed, and open/close tweens move between the two.
    /// </summary>
    Vector3 LandingHome;
    Vector3 CameraHome;
    Vector3 GameHome;
    Vector3 TableHome;
    Vector3 LevelHome;

    Vector3 LandingOut;
    Vector3 CameraOut;
    Vector3 GameOut;
    Vector3 TableOut;
    Vector3 LevelOut;

    /// <summary>
    /// First entry of MainController.CurrentPlayers, read in Start; every scene name, level and
    /// colour lookup in this class keys on it.
    /// </summary>
    string HostPony;

    static PulloutMenu _instance;

    /// <summary>
    /// Set in Awake with no duplicate check, so the most recent instance to wake is the one
    /// returned.
    /// </summary>
    public static PulloutMenu instance
    {
        get {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // Runs in Start rather than Awake so that MainController.instance has had its own Awake;
        // EnableMenu must run after HostPony is set.
        HostPony = MainController.instance.CurrentPlayers[0];
        EnableMenu(TypeOfMenu);
    }

    /// <summary>
    /// Slides the whole container back to y 0 and re-enables the tab collider. DOKill first, so a
    /// show that interrupts a half-finished hide starts from the current position instead of
    /// fighting the other tween.
    /// </summary>
    public void ShowMenu()
    {
        if(!isHidden)
            return;

        isHidden = false;

        TabButton.collider.enabled = true;
        MenuContainer.DOKill();
        MenuContainer.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Slides the container 150 units down and disables the tab collider, so the hidden tab cannot
    /// be tapped; repeated calls return early.
    /// </summary>
    public void HideMenu()
    {
        if(isHidden)
            return;

        isHidden = true;

        TabButton.collider.enabled = false;
        MenuContainer.DOKill();
        MenuContainer.DOLocalMoveY(-150, 0.5f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// One-time setup called from Start. It subscribes handlers with +=, so a second call would
    /// attach every handler again and each tap would fire twice.
    /// </summary>
    void EnableMenu(MenuType type)
    {
        // Fade and both vignettes start fully transparent, and OpenMenu tweens their alpha up from
        // zero.
        Fade.gameObject.SetActive(false);

        Fade.color = new Color(0,0,0,0);
        VignetteBottom.color = new Color(0,0,0,0);
        VignetteTop.color = new Color(0,0,0,0);

        // Replay stays inactive until ShowRestart; Home is active but at scale zero, so it only
        // appears once OpenMenu scales it up.
        ReplayButton.transform.localScale = Vector3.zero;
        ReplayButton.gameObject.SetActive(false);

        HomeButton.transform.localScale = Vector3.zero;
        HomeButton.gameObject.SetActive(true);

        LandingHome = LandingButton.transform.localPosition;
        // Each Out position keeps the button's own z but puts x and y at the container origin, so
        // the closed buttons stack at the tab and keep their draw order.
        LandingOut = new Vector3(0,0,LandingButton.transform.localPosition.z);
        LandingButton.gameObject.SetActive(true);

        CameraHome = CameraButton.transform.localPosition;
        CameraOut = new Vector3(0,0,CameraButton.transform.localPosition.z);
        CameraButton.gameObject.SetActive(true);

        GameHome = GameButton.transform.localPosition;
        GameOut = new Vector3(0,0,GameButton.transform.localPosition.z);
        GameButton.gameObject.SetActive(true);

        TableHome = TableButton.transform.localPosition;
        TableOut = new Vector3(0,0,TableButton.transform.localPosition.z);
        TableButton.gameObject.SetActive(true);

        // All Home values have to be read before any button is moved, otherwise a later read would
        // capture the collapsed position.
        LandingButton.transform.localPosition = LandingOut;
        CameraButton.transform.localPosition = CameraOut;
        GameButton.transform.localPosition = GameOut;
        TableButton.transform.localPosition = TableOut;

        LevelHome = LevelBar.transform.localPosition;
        // The level bar hides 500 units above its laid-out spot; LevelOut is read after the shift,
        // so it holds the raised position that CloseMenu returns to.
        LevelBar.transform.localPosition += Vector3.up*500;
        LevelOut = LevelBar.transform.localPosition;
        LevelBar.gameObject.SetActive(true);

        TabButton.OnClickUIItem += HandleTabClick;
        TabButton.OnDownUIItem += HandleTabDown;
        TabButton.OnUpUIItem += HandleTabUp;

        // Replay is wired here too even while inactive, so ShowRestart only has to make it
        // visible.
        AddButton(HomeButton);
        AddButton(LandingButton);
        AddButton(TableButton);
        AddButton(GameButton);
        AddButton(CameraButton);
        AddButton(ReplayButton);

        // The button for the current scene gets the Selected marker and has its handlers removed,
        // so tapping it does nothing and shows no press animation.
        switch(type)
        {
        case MenuType.Landing:
            SelectButton(LandingButton.transform);
            RemoveButton(LandingButton);
            break;
        case MenuType.Table:
            SelectButton(TableButton.transform);
            RemoveButton(TableButton);
            break;
        case MenuType.Game:
            SelectButton(GameButton.transform);
            RemoveButton(GameButton);
            break;
        case MenuType.Photo:
            SelectButton(CameraButton.transform);
            RemoveButton(CameraButton);
            break;
        }
    }

    /// <summary>
    /// Turns a button into its completed look. It appends "-Complete" to whatever sprite it shows
    /// now, so the prefab must carry a sprite with that suffix, and the "Complete" badge pops in
    /// with a half-second delay.
    /// </summary>
    void ChangeButton(tk2dUIItem item)
    {
        tk2dSprite sprite = item.GetComponent<tk2dSprite>();
        sprite.SetSprite(sprite.GetCurrentSpriteDef().name+"-Complete");
        item.transform.Find("Sparkle").gameObject.SetActive(true);

        Transform complete = item.transform.Find("Complete");
        complete.DOKill();
        complete.localScale = Vector3.zero;
        complete.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(0.5f);
        complete.gameObject.SetActive(true);
    }

    void SelectButton(Transform item)
    {
        // Re-parents the shared Selected marker, so only one button can carry it at a time; the
        // offset is in the new parent's local space.
        Selected.transform.parent = item;
        Selected.transform.localPosition = new Vector3(2, 4, 0);
    }

    /// <summary>
    /// Popup buttons also pass through here, so every hooked item shares HandleClick and is told
    /// apart only by its GameObject name.
    /// </summary>
    void AddButton(tk2dUIItem item)
    {
        item.OnClickUIItem += HandleClick;
        item.OnDownUIItem += HandleDown;
        item.OnUpUIItem += HandleUp;
    }

    void RemoveButton(tk2dUIItem item)
    {
        item.OnClickUIItem -= HandleClick;
        item.OnDownUIItem -= HandleDown;
        item.OnUpUIItem -= HandleUp;
    }

    /// <summary>
    /// Chooses the landing scene. The special host always gets its own scene; other hosts on the
    /// MinorAvailableCharacters list use the generic scene, and the rest use their own, with a
    /// "_Season2" suffix in season 2. For any other season value no scene change happens.
    /// </summary>
    public void GoToLanding()
    {
        // Copied into a List only for its Contains check.
        List<string> NoExistList = new List<string>(SaveManager.MinorAvailableCharacters);

        if(HostPony == "PrincessCelestia")
        {
            MainController.instance.FadeOutToSceneParty(HostPony+"-Landing");
        }
        else if(MainController.instance.CalendarSeason == 1)
        {
            if (NoExistList.Contains(HostPony))
            {
                MainController.instance.FadeOutToSceneParty("Generic-Landing");
            }
            else
            {
                MainController.instance.FadeOutToSceneParty(HostPony+"-Landing");
            }
        }
        else if(MainController.instance.CalendarSeason == 2)
        {
            if (NoExistList.Contains(HostPony))
            {
                MainController.instance.FadeOutToSceneParty("Generic-Landing_Season2");
            }
            else
            {
                MainController.instance.FadeOutToSceneParty(HostPony+"-Landing_Season2");
            }
        }
    }

    /// <summary>
    /// Dispatches on the clicked object's name, so scene objects must be named exactly as these
    /// cases are. Unknown names fall through silently.
    /// </summary>
    void HandleClick(tk2dUIItem clickedItem)
    {
        if(Animating)
            return;

        List<string> NoExistList = new List<string>(SaveManager.MinorAvailableCharacters);

        switch(clickedItem.name)
        {
        case "LandingButton":
            SoundManager.PlaySound("sfx9_general_tap");
            GoToLanding();
            break;
        case "TableButton":
            SoundManager.PlaySound("sfx9_general_tap");
            // Table and Photo use the same layout as GoToLanding, but for non-special hosts they
            // load only after CheckSceneExists confirms that a buildable scene exists; otherwise
            // the tap just plays the sound.
            if(HostPony == "PrincessCelestia")
            {
                MainController.instance.FadeOutToSceneParty(HostPony+"-Table");
            }
            else if(MainController.instance.CalendarSeason == 1)
            {
                if(CheckSceneExists("Table"))
                {
                    if (NoExistList.Contains(HostPony))
                    {
                        MainController.instance.FadeOutToSceneParty("Generic-Table");
                    }
                    else
                    {
                        MainController.instance.FadeOutToSceneParty(HostPony+"-Table");
                    }
                }
            }
            else if(MainController.instance.CalendarSeason == 2)
            {
                if(CheckSceneExists("Table_Season2"))
                {
                    if (NoExistList.Contains(HostPony))
                    {
                        MainController.instance.FadeOutToSceneParty("Generic-Table_Season2");
                    }
                    else
                    {
                        MainController.instance.FadeOutToSceneParty(HostPony+"-Table_Season2");
                    }
                }
            }
            break;
        case "GameButton":
            SoundManager.PlaySound("sfx9_general_tap");
            // There is a single Game scene set with no season suffix. Generic hosts load whatever
            // SaveManager reports as the current generic game, read again after it has been stored
            // back.
            if(CheckSceneExists("Game"))
            {
                if (NoExistList.Contains(HostPony))
                {
                    string randomGame = SaveManager.GetCurrentGenericGame();
                    SaveManager.SetCurrentGenericGame(randomGame);
                    randomGame = SaveManager.GetCurrentGenericGame();
                    MainController.instance.FadeOutToSceneParty(randomGame);
                }
                else
                {
                    MainController.instance.FadeOutToSceneParty(HostPony+"-Game");
                }
            }
            break;
        case "CameraButton":
            SoundManager.PlaySound("sfx9_general_tap");
            if(HostPony == "PrincessCelestia")
            {
                MainController.instance.FadeOutToSceneParty(HostPony+"-Photo");
            }
            else if(MainController.instance.CalendarSeason == 1)
            {
                if(CheckSceneExists("Photo"))
                {
                    if (NoExistList.Contains(HostPony))
                    {
                        MainController.instance.FadeOutToSceneParty("Generic-Photo");
                    }
                    else
                    {
                        MainController.instance.FadeOutToSceneParty(HostPony+"-Photo");
                    }
                }
            }
            else if(MainController.instance.CalendarSeason == 2)
            {
                if(CheckSceneExists("Photo_Season2"))
                {
                    if (NoExistList.Contains(HostPony))
                    {
                        MainController.instance.FadeOutToSceneParty("Generic-Photo_Season2");
                    }
                    else
                    {
                        MainController.instance.FadeOutToSceneParty(HostPony+"-Photo_Season2");
                    }
                }
            }
            break;
        case "HomeButton":
            SoundManager.PlaySound("sfx1_interface_button");
            // The confirm popup is skipped only after GainXP has set skipHomeConfirm.
            if(skipHomeConfirm)
            {
                MainController.instance.FadeOutToSceneParty("Home");
            }
            else
            {
                ShowPopup();
            }
            break;
        case "ReplayButton":
            SoundManager.PlaySound("sfx1_interface_button");
            GameUIManager.instance.RestartGame();
            break;
        // Accept and Cancel unhook both popup buttons before acting, so a second tap during the
        // fade or close tween cannot fire again.
        case "AcceptButton":
            SoundManager.PlaySound("sfx9_general_tap");
            RemoveButton(Popup.transform.Find("BG").Find("AcceptButton").GetComponent<tk2dUIItem>());
            RemoveButton(Popup.transform.Find("BG").Find("CancelButton").GetComponent<tk2dUIItem>());
            MainController.instance.FadeOutToSceneParty("Home");
            break;
        case "CancelButton":
            SoundManager.PlaySound("sfx9_general_tap");
            RemoveButton(Popup.transform.Find("BG").Find("AcceptButton").GetComponent<tk2dUIItem>());
            RemoveButton(Popup.transform.Find("BG").Find("CancelButton").GetComponent<tk2dUIItem>());
            ClosePopup();
            break;
        }
    }

    /// <summary>
    /// Fades the popup's backdrop to clear while shrinking its BG, and destroys the clone when the
    /// shrink completes. Popup keeps pointing at the destroyed object until ShowPopup makes a new
    /// one.
    /// </summary>
    void ClosePopup()
    {
        tk2dSlicedSprite fade = Popup.GetComponent<tk2dSlicedSprite>();
        DOTween.ToAlpha(()=>fade.color,x=>fade.color=x, 0f, .5f)
            .SetEase(Ease.OutQuad);

        Popup.transform.Find("BG").DOScale(Vector3.zero, .5f)
            .SetEase(Ease.InBack)
            .OnComplete(()=>{
                    DestroyObject(Popup);
                });
    }

    /// <summary>
    /// Clones the confirm prefab under this menu, at world z -10 with BG at scale zero, then tweens
    /// the backdrop to 0.75 alpha and pops BG open.
    /// </summary>
    void ShowPopup()
    {
        Popup = Instantiate(PopupConfirm) as GameObject;
        Popup.name = "Popup";
        Popup.transform.parent = transform;
        Popup.transform.position = new Vector3(0, 0, -10);
        Popup.transform.Find("BG").localScale = Vector3.zero;

        // Passing true includes inactive children, so every renderer moves to this menu's layer
        // and is drawn by the same camera as the menu.
        foreach(Renderer renderer in Popup.GetComponentsInChildren<Renderer>(true))
        {
            renderer.gameObject.layer = gameObject.layer;
        }

        tk2dTextMesh textMesh = Popup.transform.Find("BG").Find("Text").GetComponent<tk2dTextMesh>();
        // Fills the popup text from the localized "data" table entry "pullout_01".
        SaveManager.SetLocalizedString("data", "pullout_01", textMesh);

        AddButton(Popup.transform.Find("BG").Find("AcceptButton").GetComponent<tk2dUIItem>());
        AddButton(Popup.transform.Find("BG").Find("CancelButton").GetComponent<tk2dUIItem>());

        tk2dSlicedSprite fade = Popup.GetComponent<tk2dSlicedSprite>();
        DOTween.ToAlpha(()=>fade.color,x=>fade.color=x, .75f, .5f)
            .SetEase(Ease.OutQuad);

        Popup.transform.Find("BG").DOScale(Vector3.one, .5f)
            .SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Press feedback: the item squashes to 90% in 0.1s. DOKill cancels any running tween on the
    /// item so down and up do not overlap.
    /// </summary>
    void HandleDown(tk2dUIItem clickedItem)
    {
        clickedItem.transform.DOKill();
        clickedItem.transform.DOScale(Vector3.one*0.9f, 0.1f);
    }

    void HandleUp(tk2dUIItem clickedItem)
    {
        clickedItem.transform.DOKill();
        // Springs back to full size; the overshoot argument of 10 gives a pronounced bounce.
        clickedItem.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack, 10);
    }

    /// <summary>
    /// Toggles the menu. The DOKill here targets tweens on this object's own transform, not the
    /// button sequences.
    /// </summary>
    void HandleTabClick(tk2dUIItem clickedItem)
    {
        if(Animating)
            return;

        transform.DOKill();

        SoundManager.PlaySound("sfx9_general_tap");
        if(open)
            CloseMenu();
        else
            OpenMenu();
    }

    /// <summary>
    /// Back-key path: if the menu is open it goes straight to Home with no confirm popup, otherwise
    /// it opens the menu.
    /// </summary>
    public void AndroidMenu()
    {
        if(Animating)
            return;

        transform.DOKill();

        SoundManager.PlaySound("sfx9_general_tap");

        if(open)
        {
            MainController.instance.FadeOutToSceneParty("Home");
        }
        else
        {
            OpenMenu();
        }
    }

    /// <summary>
    /// Refreshes the level bar and the completed-location buttons from saved data each time the
    /// menu opens.
    /// </summary>
    void UpdateMenu()
    {
        // At or above the host's max level only the star shows and the bar is full; otherwise the
        // level number shows and the bar takes the saved XP fraction.
        if(SaveManager.GetPonyLevel(HostPony) >= SaveManager.CharacterMaxLevels[HostPony])
        {
            Bar.transform.Find("Level").Find("Text").gameObject.SetActive(false);
            Bar.transform.Find("Level").Find("Lock").gameObject.SetActive(false);
            Bar.transform.Find("Level").Find("Star").gameObject.SetActive(true);
            Bar.SetBar(1f);
        }
        else
        {
            Bar.transform.Find("Level").Find("Text").gameObject.SetActive(true);
            Bar.transform.Find("Level").Find("Lock").gameObject.SetActive(false);
            Bar.transform.Find("Level").Find("Star").gameObject.SetActive(false);
            Bar.SetBar(SaveManager.GetPonyXP(HostPony));
        }
        Bar.SetColor(SaveManager.CharacterBGColors[HostPony]);

        tk2dSprite Lock = Bar.transform.Find("Level").Find("Lock").GetComponent<tk2dSprite>();
        Lock.color = SaveManager.CharacterBGColors[HostPony];

        tk2dSprite Star = Bar.transform.Find("Level").Find("Star").GetComponent<tk2dSprite>();
        Star.color = SaveManager.CharacterBGColors[HostPony];

        tk2dTextMesh Level = Bar.transform.Find("Level").Find("Text").GetComponent<tk2dTextMesh>();
        Level.text = SaveManager.GetPonyLevel(HostPony).ToString();
        Level.color = SaveManager.CharacterBGColors[HostPony];



        // Marks each location in the current season's visited list as complete. The "Landing"
        // entry maps to the PartyButton sprite; names outside the four cases are ignored.
        if(MainController.instance.CalendarSeason == 1)
        {
            foreach(string name in MainController.instance.PartyLocationsVisited)
            {
                switch(name)
                {
                case "Landing":
                    LandingButton.GetComponent<tk2dSprite>().SetSprite("Party-PartyButton-Complete");
                    LandingButton.transform.Find("Sparkle").gameObject.SetActive(true);
                    LandingButton.transform.Find("Complete").gameObject.SetActive(true);
                    break;
                case "Game":
                    GameButton.GetComponent<tk2dSprite>().SetSprite("Party-GameButton-Complete");
                    GameButton.transform.Find("Sparkle").gameObject.SetActive(true);
                    GameButton.transform.Find("Complete").gameObject.SetActive(true);
                    break;
                case "Table":
                    TableButton.GetComponent<tk2dSprite>().SetSprite("Party-TableButton-Complete");
                    TableButton.transform.Find("Sparkle").gameObject.SetActive(true);
                    TableButton.transform.Find("Complete").gameObject.SetActive(true);
                    break;
                case "Photo":
                    CameraButton.GetComponent<tk2dSprite>().SetSprite("Party-CameraButton-Complete");
                    CameraButton.transform.Find("Sparkle").gameObject.SetActive(true);
                    CameraButton.transform.Find("Complete").gameObject.SetActive(true);
                    break;
                }
            }
        }
        else if(MainController.instance.CalendarSeason == 2)
        {
            foreach(string name in MainController.instance.PartyLocationsVisited_Season2)
            {
                switch(name)
                {
                case "Landing":
                    LandingButton.GetComponent<tk2dSprite>().SetSprite("Party-PartyButton-Complete");
                    LandingButton.transform.Find("Sparkle").gameObject.SetActive(true);
                    LandingButton.transform.Find("Complete").gameObject.SetActive(true);
                    break;
                case "Game":
                    GameButton.GetComponent<tk2dSprite>().SetSprite("Party-GameButton-Complete");
                    GameButton.transform.Find("Sparkle").gameObject.SetActive(true);
                    GameButton.transform.Find("Complete").gameObject.SetActive(true);
                    break;
                case "Table":
                    TableButton.GetComponent<tk2dSprite>().SetSprite("Party-TableButton-Complete");
                    TableButton.transform.Find("Sparkle").gameObject.SetActive(true);
                    TableButton.transform.Find("Complete").gameObject.SetActive(true);
                    break;
                case "Photo":
                    CameraButton.GetComponent<tk2dSprite>().SetSprite("Party-CameraButton-Complete");
                    CameraButton.transform.Find("Sparkle").gameObject.SetActive(true);
                    CameraButton.transform.Find("Complete").gameObject.SetActive(true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns whether the scene this host would load is in the build. Hosts on the minor list
    /// check "Generic-" plus the name, others check their own prefix; for host "X" and
    /// "Table_Season2" it checks "X-Table_Season2".
    /// </summary>
    bool CheckSceneExists(string sceneName)
    {
        foreach (string character in SaveManager.MinorAvailableCharacters)
        {
            if (character == HostPony)
            {
                return Application.CanStreamedLevelBeLoaded("Generic-"+sceneName);
            }
        }
        return Application.CanStreamedLevelBeLoaded(HostPony+"-"+sceneName);
    }

    /// <summary>
    /// Scale is reset to zero before the tween, so every call replays the pop-in even if the button
    /// is already shown.
    /// </summary>
    public void ShowRestart()
    {
        ReplayButton.transform.localScale = Vector3.zero;
        ReplayButton.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuad);
        ReplayButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens the menu, pausing a running game first. Animating stays set until the tween sequence,
    /// and any reward chain it starts, reach OpenComplete.
    /// </summary>
    public void OpenMenu()
    {
        if(open)
            return;

        open = true;

        if(GameUIManager.instance != null)
        {
            GameUIManager.instance.PauseGame();
        }

        UpdateMenu();

        Animating = true;

        TabButton.transform.Find("Icon").GetComponent<tk2dSprite>().SetSprite("Party-Button-Down");

        // Plays every direct child of the tab named "Confetti"; grandchildren are not searched.
        foreach(Transform child in TabButton.transform)
        {
            if(child.name == "Confetti")
            {
                child.GetComponent<ParticleSystem>().Play();
            }
        }

        Fade.gameObject.SetActive(true);

        // Buttons whose target scene is missing from the build are dimmed to 20% grey. The Game
        // check uses "Game" in both seasons, matching HandleClick.
        if(HostPony == "PrincessCelestia")
        {
            if(!CheckSceneExists("Table"))
                TableButton.GetComponent<tk2dSprite>().color = new Color(0.2f, 0.2f, 0.2f, 1);
            if(!CheckSceneExists("Game"))
                GameButton.GetComponent<tk2dSprite>().color = new Color(0.2f, 0.2f, 0.2f, 1);
            if(!CheckSceneExists("Photo"))
                CameraButton.GetComponent<tk2dSprite>().color = new Color(0.2f, 0.2f, 0.2f, 1);
        }
        else if(MainController.instance.CalendarSeason == 1)
        {
            if(!CheckSceneExists("Table"))
                TableButton.GetComponent<tk2dSprite>().color = new Color(0.2f, 0.2f, 0.2f, 1);
            if(!CheckSceneExists("Game"))
                GameButton.GetComponent<tk2dSprite>().color = new Color(0.2f, 0.2f, 0.2f, 1);
            if(!CheckSceneExists("Photo"))
                CameraButton.GetComponent<tk2dSprite>().color = new Color(0.2f, 0.2f, 0.2f, 1);
        }
        else if(MainController.instance.CalendarSeason == 2)
        {
            if(!CheckSceneExists("Table_Season2"))
                TableButton.GetComponent<tk2dSprite>().color = new Color(0.2f, 0.2f, 0.2f, 1);
            if(!CheckSceneExists("Game"))
                GameButton.GetComponent<tk2dSprite>().color = new Color(0.2f, 0.2f, 0.2f, 1);
            if(!CheckSceneExists("Photo_Season2"))
                CameraButton.GetComponent<tk2dSprite>().color = new Color(0.2f, 0.2f, 0.2f, 1);
        }

        float timer = 0.25f;

        // Append places the Home scale first and each Join runs alongside it, so the whole fan-out
        // takes one 0.25s step before OpenCheck runs.
        Sequence seq = DOTween.Sequence();
        seq.OnComplete(OpenCheck);
        seq.Append(HomeButton.transform.DOScale(Vector3.one, timer).SetEase(Ease.OutQuad));
        seq.Join(LandingButton.transform.DOLocalMove(LandingHome, timer).SetEase(Ease.OutQuad));
        seq.Join(CameraButton.transform.DOLocalMove(CameraHome, timer).SetEase(Ease.OutQuad));
        seq.Join(GameButton.transform.DOLocalMove(GameHome, timer).SetEase(Ease.OutQuad));
        seq.Join(TableButton.transform.DOLocalMove(TableHome, timer).SetEase(Ease.OutQuad));
        seq.Join(LevelBar.transform.DOLocalMove(LevelHome, timer).SetEase(Ease.OutQuad));
        seq.Join(DOTween.ToAlpha(()=>Fade.color,x=>Fade.color=x, 0.8f, timer).SetEase(Ease.OutQuad));
        seq.Join(DOTween.ToAlpha(()=>VignetteTop.color,x=>VignetteTop.color=x, 0.8f, timer).SetEase(Ease.OutQuad));
        seq.Join(DOTween.ToAlpha(()=>VignetteBottom.color,x=>VignetteBottom.color=x, 0.8f, timer).SetEase(Ease.OutQuad));
        seq.Play();
    }

    /// <summary>
    /// Returns true only the first time a location is recorded for the current season, and awards
    /// one star at that moment; repeat visits and other season values return false.
    /// </summary>
    bool VisitedLocation(string location)
    {
        if(MainController.instance.CalendarSeason == 1)
        {
            if(!MainController.instance.PartyLocationsVisited.Contains(location))
            {
                MainController.instance.PartyLocationsVisited.Add(location);
                SaveManager.SetStarsEarned(1, true);
                return true;
            }
        }
        else if(MainController.instance.CalendarSeason == 2)
        {
            if(!MainController.instance.PartyLocationsVisited_Season2.Contains(location))
            {
                MainController.instance.PartyLocationsVisited_Season2.Add(location);
                SaveManager.SetStarsEarned(1, true);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlocks the host's items and then ends the open chain.
    /// </summary>
    void GainItems()
    {
        MainController.instance.UnlockItems(HostPony);

        OpenComplete();
    }

    /// <summary>
    /// Awards visit XP. At max level it only plays the fanfare and finishes. Otherwise it registers
    /// LevelUpComplete as the sole unlock-popup callback, works out the gain and saves it before
    /// the bar animates.
    /// </summary>
    void GainXP()
    {
        string[] party_cheer = new string[]
        {
            "sfx_games_fanfare_01",
            "sfx_games_fanfare_02",
            "sfx_games_fanfare_03",
        };

        SoundManager.PlaySound(party_cheer[UnityEngine.Random.Range(0, party_cheer.Length)]);
        
        if(SaveManager.GetPonyLevel(HostPony) >= SaveManager.CharacterMaxLevels[HostPony])
        {
            OpenComplete();
            return;
        }

        MainController.instance.CleanAllUnlockCallbacks();

        MainController.instance.OnUnlockPopupCallback += LevelUpComplete;

        float trustRate = 1.0f;
        // For a host not yet unlocked, the rate is halved once tutorial "spike_32" has been seen.
        // Before then it stays at 1 and the Home confirmation is skipped from now on.
        if(!SaveManager.GetPonyUnlocked(HostPony))
        {
            if(SaveManager.GetTutorialSeen("spike_32"))
            {
                trustRate = 0.5f;
            }
            else
            {
                skipHomeConfirm = true;
            }
        }

        int currentLevel = SaveManager.GetPonyLevel(HostPony);
        bool earnedLevel = false;
        // Hosts at level 1 or below always earn at the full rate.
        if(currentLevel <= 1)
            trustRate = 1.0f;
        float xpInPercent = 0;

        // A visit earns a quarter of the chart entry for the current level times trustRate, and
        // levels past the chart use the last entry. With an entry of 0.8 and rate 0.5 the gain is
        // 0.1, so 0.95 becomes 1.05 and the host levels up.
        if(currentLevel-1 < SaveManager.XPChart.Length)
        {
            xpInPercent = (SaveManager.XPChart[currentLevel-1]/4) * trustRate;
        }
        else
        {
            xpInPercent = (SaveManager.XPChart[SaveManager.XPChart.Length-1]/4) * trustRate;
        }

        float currentXPinPercent = SaveManager.GetPonyXP(HostPony);
        float newXPinPercent = currentXPinPercent + xpInPercent;

        if(newXPinPercent >= 1)
        {
            earnedLevel = true;
        }

        // On a level-up XP is saved as 0, so any overflow past 1 is dropped; the bar is then reset
        // to the old value so the fill animates from it.
        if(earnedLevel)
        {
            SaveManager.SetPonyLevel(HostPony, 1, true);
            SaveManager.SetPonyXP(HostPony, 0, false);
        }
        else
        {
            SaveManager.SetPonyXP(HostPony, newXPinPercent, false);
        }

        Bar.SetBar(currentXPinPercent);
        // The level is read after SetPonyLevel, so it is whatever that call stored.
        AnimateLevelBar(newXPinPercent, earnedLevel, SaveManager.GetPonyLevel(HostPony));
    }

    /// <summary>
    /// Fills the bar to the new fraction, or to full on a level-up. On a level-up the label grows
    /// to 1.5x over 0.75s, then a second tween delayed 0.75s shrinks it back and calls
    /// ChangeLevelComplete.
    /// </summary>
    void AnimateLevelBar(float xp, bool earnedLevel, int level)
    {
        if(earnedLevel)
            Bar.FillBar(1f);
        else
            Bar.FillBar(xp);

        if(earnedLevel)
        {
            Transform level_trans = Bar.transform.Find("Level");

            level_trans.DOScale(Vector3.one*1.5f, 0.75f).SetEase(Ease.OutCubic);
            level_trans.DOScale(Vector3.one, 0.25f).SetDelay(0.75f).SetEase(Ease.InCubic).OnComplete(()=>{
                    ChangeLevelComplete(level);
                });
        }
        else
        {
            OpenComplete();
        }
    }

    /// <summary>
    /// Celebrates the new level with sound and both confetti systems under the bar's parent. It
    /// shows the star at max level, otherwise the new number with an empty bar, then unlocks items.
    /// </summary>
    void ChangeLevelComplete(int level)
    {
        SoundManager.PlaySound("sfx10_party_canon");
        Bar.transform.parent.Find("Confetti").GetComponent<ParticleSystem>().Play();
        Bar.transform.parent.Find("Confetti2").GetComponent<ParticleSystem>().Play();

        if(level >= SaveManager.CharacterMaxLevels[HostPony])
        {
            Bar.transform.Find("Level").Find("Text").gameObject.SetActive(false);
            Bar.transform.Find("Level").Find("Lock").gameObject.SetActive(false);
            Bar.transform.Find("Level").Find("Star").gameObject.SetActive(true);
            Bar.SetBar(1f);
        }
        else
        {
            tk2dTextMesh Level = Bar.transform.Find("Level").Find("Text").GetComponent<tk2dTextMesh>();
            Level.text = level.ToString();
            
            Bar.SetBar(0f);
        }

        GainItems();
    }

    /// <summary>
    /// Grows the earned button to 1.25x over 1s, then swaps it to its completed look and starts
    /// GainXP at the same point, and shrinks it back over 0.5s while the bar animates.
    /// </summary>
    void PlayEarnedAnimation(tk2dUIItem item)
    {
        Sequence seq = DOTween.Sequence();

        seq.Append(item.transform.DOScale(Vector3.one*1.25f, 1.0f).SetEase(Ease.InCubic));
        seq.AppendCallback(()=>{
                ChangeButton(item);
            });
        seq.AppendCallback(GainXP);
        seq.Append(item.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutCubic));

        seq.Play();
    }

    /// <summary>
    /// Runs when the open tween ends. Only the first scene manager found, in the order Landing,
    /// Table, Game, Photo, is asked whether its location was visited, and a new visit starts the
    /// reward animation in place of OpenComplete.
    /// </summary>
    void OpenCheck()
    {
        if(LandingUIManager.instance != null)
        {
            if(LandingUIManager.instance.DidVisit)
            {
                if(VisitedLocation("Landing"))
                {
                    PlayEarnedAnimation(LandingButton);
                    return;
                }
            }
        }
        else if(TableUIManager.instance != null)
        {
            if(TableUIManager.instance.DidVisit)
            {
                if(VisitedLocation("Table"))
                {
                    PlayEarnedAnimation(TableButton);
                    return;
                }
            }
        }
        else if(GameUIManager.instance != null)
        {
            if(GameUIManager.instance.DidVisit)
            {
                if(VisitedLocation("Game"))
                {
                    PlayEarnedAnimation(GameButton);
                    return;
                }
            }
        }
        else if(PhotoUIManager.instance != null)
        {
            if(PhotoUIManager.instance.DidVisit)
            {
                if(VisitedLocation("Photo"))
                {
                    PlayEarnedAnimation(CameraButton);
                    return;
                }
            }
        }

        OpenComplete();
    }

    /// <summary>
    /// End of every open path: clears Animating, then tries tutorials "spike_12", "spike_16" and
    /// "spike_19" in order, stopping at the first call that returns true.
    /// </summary>
    void OpenComplete()
    {
        Animating = false;

        if(!TutorialManager.instance.CallTutorial("spike_12", true))
        {
            if(!TutorialManager.instance.CallTutorial("spike_16", true))
            {
                TutorialManager.instance.CallTutorial("spike_19", true);
            }
        }
    }

    /// <summary>
    /// Fires through MainController's unlock-popup callback after a level-up and unsubscribes
    /// itself, so it runs once per subscription.
    /// </summary>
    void LevelUpComplete()
    {
        MainController.instance.OnUnlockPopupCallback -= LevelUpComplete;

        TutorialManager.instance.CallTutorial("spike_32");
    }

    /// <summary>
    /// Fade is deactivated only after its alpha tween has finished, so it does not vanish mid-fade.
    /// </summary>
    void CloseComplete()
    {
        Animating = false;

        Fade.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirror of OpenMenu: resumes a paused game and tweens everything back to its Out position and
    /// zero alpha in 0.25s, with Animating held until CloseComplete.
    /// </summary>
    public void CloseMenu()
    {
        if(!open)
            return;

        open = false;

        if(GameUIManager.instance != null)
        {
            GameUIManager.instance.ResumeGame();
        }

        Animating = true;

        TabButton.transform.Find("Icon").GetComponent<tk2dSprite>().SetSprite("Party-Button-Up");

        float timer = 0.25f;

        Sequence seq = DOTween.Sequence();
        seq.OnComplete(CloseComplete);
        seq.Append(HomeButton.transform.DOScale(Vector3.zero, timer).SetEase(Ease.OutQuad));
        seq.Join(LandingButton.transform.DOLocalMove(LandingOut, timer).SetEase(Ease.OutQuad));
        seq.Join(CameraButton.transform.DOLocalMove(CameraOut, timer).SetEase(Ease.OutQuad));
        seq.Join(GameButton.transform.DOLocalMove(GameOut, timer).SetEase(Ease.OutQuad));
        seq.Join(TableButton.transform.DOLocalMove(TableOut, timer).SetEase(Ease.OutQuad));
        seq.Join(LevelBar.transform.DOLocalMove(LevelOut, timer).SetEase(Ease.OutQuad));
        seq.Join(DOTween.ToAlpha(()=>Fade.color,x=>Fade.color=x, 0f, timer).SetEase(Ease.OutQuad));
        seq.Join(DOTween.ToAlpha(()=>VignetteTop.color,x=>VignetteTop.color=x, 0f, timer).SetEase(Ease.OutQuad));
        seq.Join(DOTween.ToAlpha(()=>VignetteBottom.color,x=>VignetteBottom.color=x, 0f, timer).SetEase(Ease.OutQuad));
        seq.Play();
    }

    /// <summary>
    /// The tab squashes only along Y, unlike the menu buttons, which scale on all axes.
    /// </summary>
    void HandleTabDown(tk2dUIItem clickedItem)
    {
        clickedItem.transform.DOKill();
        clickedItem.transform.DOScaleY(0.9f, 0.1f);
    }
    
    void HandleTabUp(tk2dUIItem clickedItem)
    {
        clickedItem.transform.DOKill();
        clickedItem.transform.DOScaleY(1, 0.1f);
    }
}
