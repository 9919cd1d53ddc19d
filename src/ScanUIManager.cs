/*
 * Runs the party-setup scan screen. First a host pony is found: it is scanned, or in Join mode
 * taken from MainController.instance.CalendarHost. Then one guest per guest button is scanned or
 * picked by roulette. Last, recap data and voice-overs load and the scene fades to the host's
 * landing scene. Start calls SetupScanMode, which resets the shared MainController player list and
 * flags, parks the pony slots off-screen and picks the Host or Join path. A scan button opens a
 * ZapparHandler whose OnComplete runs StopScanning; that unlocks the pony, waits for the unlock
 * popup, then ScanningComplete calls EnableScanIcon, which chains to GoToGuests after the host or
 * CheckGuests after a guest, and CheckGuests starts the next scan, the next spin or GoToParty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

public class ScanUIManager : UIManager
{
    /// <summary>
    /// Pony slots in player order: slot 0 holds the host (the first CurrentPlayers entry) and later
    /// slots hold guests. SetupPonies gives offsets only to indices 0 to 3.
    /// </summary>
    public Transform[] Ponies;
    public tk2dSlicedSprite BG;

    public GameObject FG;
    public Roulette roulette;

    public GameObject PlayButton;

    public tk2dUIItem HomeButton;
    public tk2dUIItem ScanButton;
    public tk2dUIItem[] GuestButtons;

    public tk2dTextMesh ScanText;
    public Roulette[] guestRoulettes;

    /// <summary>
    /// True once the guest phase has begun; the PlayButton case uses it to choose between the host
    /// roulette and the guest roulettes.
    /// </summary>
    bool ScanningGuests;
    /// <summary>
    /// Guests finished so far; it also indexes GuestButtons and guestRoulettes for the next guest,
    /// so guestRoulettes must be at least as long as GuestButtons once spins start.
    /// </summary>
    int GuestsScanned;
    /// <summary>
    /// Slots, host included, that hold a pony; ShowPonies and HidePonies move only this many.
    /// </summary>
    int PoniesScanned;

    /// <summary>
    /// Button that opened the current scan; it is shrunk and restored around the scanner and
    /// receives the scanned icon.
    /// </summary>
    tk2dUIItem scanningForItem;
    bool scanningForGuest;
    /// <summary>
    /// Kept from StopScanning so ScanningComplete and EnableScanIcon can read the character and
    /// season after the popup closes.
    /// </summary>
    long scannedPonyCode;

    /// <summary>
    /// Set when Play is pressed in the guest phase; from then on CheckGuests spins the next guest
    /// roulette instead of showing the next scan button.
    /// </summary>
    bool isGuestRoulette;
    /// <summary>
    /// The first guest roulette skips the scale-in and uses the shorter 0.25 StartSpin argument.
    /// </summary>
    bool firstGuest = true;

    /// <summary>
    /// Hides the debug host picker; cleared when a real host scan starts and in Join mode.
    /// </summary>
    bool GUIEnabled = true;
    /// <summary>
    /// Cleared by DebugPonies so the debug panel shows "Loading Party..." instead of the picker.
    /// </summary>
    bool GUIScan = true;
    Vector2 scroller = Vector2.zero;

    #region Singleton
    static ScanUIManager _instance = null;
    public static ScanUIManager instance {
        get { return _instance; }
    }

    /// <summary>
    /// Publishes the instance before base.Awake runs, so anything reached from the base class
    /// already sees it.
    /// </summary>
    protected override void Awake()
    {
        _instance = this;
        base.Awake();
    }
    #endregion

    /// <summary>
    /// SetupScanMode runs before base.Start, so the screen is in Host or Join state before the base
    /// class starts.
    /// </summary>
    protected override void Start()
    {
        SetupScanMode();
        base.Start();
    }

    /// <summary>
    /// Dispatches on the GameObject name, so a renamed button in the scene matches no case and does
    /// nothing. The three guest buttons share one handler.
    /// </summary>
    protected override void HandleClick(tk2dUIItem clickedItem) {
        switch(clickedItem.name) {
            case "HomeButton":
                SoundManager.PlaySound("sfx1_interface_button", true);
                GoHome();
                break;

            case "ScanButton":
                SoundManager.PlaySound("sfx9_general_tap", true);
                HandleMainScanButton(clickedItem);
                break;

            case "ScanButton-Guest1":
                SoundManager.PlaySound("sfx9_general_tap", true);
                HandleGuestScanButton(clickedItem);
                break;
            case "ScanButton-Guest2":
                SoundManager.PlaySound("sfx9_general_tap", true);
                HandleGuestScanButton(clickedItem);
                break;
            case "ScanButton-Guest3":
                SoundManager.PlaySound("sfx9_general_tap", true);
                HandleGuestScanButton(clickedItem);
                break;

            case "PlayButton":
                CleanButton(clickedItem);
                // When the guest phase has not begun, Play hides the scan button and spins the
                // main roulette, and GoToGuests runs when the spin finishes.
                if(ScanningGuests == false) {
                    ScanButton.gameObject.SetActive(false);
                    roulette.gameObject.SetActive(true);
                    roulette.StartSpin();

                    // Old callbacks are cleared first so only GoToGuests is subscribed.
                    roulette.CleanAllCallbacks();
                    roulette.OnSpinFinishCallback += GoToGuests;
                }
                else
                {
                    // In the guest phase, Play switches the remaining guests to roulette picks:
                    // text and button shrink away, and the roulette for the current guest index
                    // starts.
                    DisableText();
                    PlayButton.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
                    {
                        DisableObject(PlayButton);
                    });

                    isGuestRoulette = true;
                    StartSpinning(GuestsScanned);
                }
                break;
        }
    }

    /// <summary>
    /// StopAllCoroutines stops a pending GoToParty before the fade home.
    /// </summary>
    void GoHome() {
        StopAllCoroutines();
        MainController.instance.FadeOutToScene("Home");
    }

    /// <summary>
    /// A host scan leaves the screen UI in place and only hides the debug picker; a guest scan also
    /// calls HideUI.
    /// </summary>
    void HandleMainScanButton(tk2dUIItem clickedItem) {
        scanningForItem = clickedItem;
        scanningForGuest = false;
        StartScanning();
        GUIEnabled = false;
    }

    void HandleGuestScanButton(tk2dUIItem clickedItem) {
        scanningForItem = clickedItem;
        scanningForGuest = true;
        StartScanning();
        HideUI();
    }
    #region Scanning

    /// <summary>
    /// Subscribed to the scanner's OnFadeComplete; it re-enables the buttons HideUI cleaned, grows
    /// them back over 0.5 s and fades the background in.
    /// </summary>
    void ShowUI() {
        RestoreButton(PlayButton.GetComponent<tk2dUIItem>());
        RestoreButton(scanningForItem);

        HomeButton.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        ScanText.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        PlayButton.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        scanningForItem.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        DOTween.ToAlpha(
            () => BG.color,
            x => BG.color = x,
            1f, 0.5f
        ).SetEase(Ease.InOutQuad);
    }
    /// <summary>
    /// Background fade waits 0.5 s so it begins as the 0.5 s shrink of the text and buttons ends;
    /// the scanned ponies slide to their Peaking positions.
    /// </summary>
    void HideUI() {
        CleanButton(PlayButton.GetComponent<tk2dUIItem>());
        CleanButton(scanningForItem);
        HidePonies();

        ScanText.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutBack);
        PlayButton.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutBack);
        scanningForItem.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutBack);
        DOTween.ToAlpha(
            () => BG.color,
            x => BG.color = x,
            0f, 1f
        ).SetEase(Ease.InOutQuad).SetDelay(0.5f);
    }

    /// <summary>
    /// Any earlier scanner is destroyed first so only one instance exists, and its callbacks are
    /// subscribed before TransitionToScanning starts it.
    /// </summary>
    void StartScanning() {
        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("Scanning")));

        DestroyZappar();
        HomeButton.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutBack);

        zapparFallback = Instantiate(zapparPrefab) as ZapparHandler;
        zapparFallback.Setup();
        zapparFallback.gameObject.SetActive(true);
        zapparFallback.OnComplete += StopScanning;
        zapparFallback.OnFadeComplete += ShowUI;
        zapparFallback.TransitionToScanning();
        // Guest scans give the scanner cameras depths -1 and -2 and push the cover objects to z
        // 768, so higher-depth cameras draw over them. Host scans use depths 11 and 10, so they
        // draw over lower-depth cameras.
        if(scanningForGuest) {
            zapparFallback.cam.camera.depth = -1;
            zapparFallback.zapCam.depth = -2;
            zapparFallback.coverAll.transform.localPosition = new Vector3(0, 0, 768);
            zapparFallback.heartScan.heartBlack.transform.localPosition = new Vector3(0, 0, 768);
        } else {
            zapparFallback.cam.camera.depth = 11;
            zapparFallback.zapCam.depth = 10;
            zapparFallback.coverAll.transform.localPosition = new Vector3(0, 0, -256);
            zapparFallback.heartScan.heartBlack.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    protected override void StopScanning() {
        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty)));
        // didClose false means the scanner finished with a pony code rather than being closed;
        // when it was closed, or the scanner is gone, the slots simply slide back.
        if(zapparFallback != null && zapparFallback.didClose == false) {
            scannedPonyCode = zapparFallback.foundPonyCode;
            print("scannedPonyCode: " + scannedPonyCode);
            // Check pony Code against save - add to unlock save
            string TestCode = SaveManager.GetCode(scannedPonyCode);
            SaveManager.SetPonyUnlocked(TestCode, scannedPonyCode, true);
            // Unlock callbacks are cleared so only ScanningComplete runs when the popup closes.
            MainController.instance.CleanAllUnlockCallbacks();
            MainController.instance.OnUnlockPopupCallback += ScanningComplete;
            MainController.instance.UnlockScan(TestCode, scannedPonyCode);
        } else {
            ShowPonies();
        }

        // The scanner is destroyed in both branches; the code was already copied into
        // scannedPonyCode.
        DestroyZappar();
    }

    /// <summary>
    /// Unsubscribes itself so it runs once per popup. When EnableScanIcon rejects the character as
    /// a duplicate, the ponies slide back and the button keeps its collider for another try.
    /// </summary>
    void ScanningComplete() {
        MainController.instance.OnUnlockPopupCallback -= ScanningComplete;

        string TestCode = SaveManager.GetCode(scannedPonyCode);
        if(!EnableScanIcon(scanningForItem, TestCode, scanningForGuest)) {
            ShowPonies();
        }

        // The host prompt fades out here; guest text is left to the guest flow.
        if(scanningForGuest == false) {
            DisableText();
        }
    }
    #endregion


    /// <summary>
    /// Resets both counters and the shared MainController player list and scan flags, so entering
    /// the screen always starts a fresh party.
    /// </summary>
    void SetupScanMode() {
        roulette.gameObject.SetActive(false);
        ScanButton.gameObject.SetActive(true);
        ScanningGuests = false;
        GuestsScanned = 0;
        PoniesScanned = 0;

        MainController.instance.CurrentPlayers = new List<string>();
        MainController.instance.DidScanHost = false;
        MainController.instance.DidScanPony = false;
        SetupPonies();

        switch (MainController.instance.scanMode)
        {
            //create new party
            case MainController.ScanMode.Host:
                // Host mode hides the foreground and Play until a host is scanned.
                TutorialManager.instance.CallTutorial("spike_33", true, false, false);

                FG.SetActive(false);
                PlayButton.SetActive(false);

                SaveManager.SetLocalizedString("data", "scan_01", ScanText);
                break;

            //join existing party
            case MainController.ScanMode.Join:
                // CallTutorial returning true makes the home button clean and inactive for the
                // rest of this screen.
                if (TutorialManager.instance.CallTutorial("spike_10", true, false, false))
                {
                    CleanButton(HomeButton);
                    HomeButton.gameObject.SetActive(false);
                }

                GUIEnabled = false;

                FG.SetActive(true);
                PlayButton.SetActive(true);

                SaveManager.SetLocalizedString("data", "scan_03", ScanText);
                // Join mode skips the host scan: the host comes from CalendarHost and guest
                // scanning starts at once.
                StartOnGuests();
                break;
        }
    }
    /// <summary>
    /// Loads the "Images/Ponies/&lt;pony&gt;/Pony" prefab and parents it to the slot with its local
    /// transform reset. Slot 0 keeps full scale while guest slots use 0.9, so the host draws
    /// larger.
    /// </summary>
    public void CreatePony(int slot, string pony) {
        GameObject head = Instantiate(Resources.Load("Images/Ponies/" + pony + "/Pony")) as GameObject;
        head.name = "Head";
        head.transform.parent = Ponies[slot];
        head.transform.localPosition = Vector3.zero;
        head.transform.localRotation = Quaternion.Euler(0,0,0);
        head.transform.localScale = Vector3.one;

        if(slot > 0) {
            head.transform.localScale = Vector3.one * 0.9f;
        }
    }
    #region Ponies
    /// <summary>
    /// Stores three positions per slot. Each "+=" on localPosition writes back and yields the new
    /// value, so Peaking is Home plus 300 and Outside is Home plus 1300 in the slot's direction.
    /// Example: slot 0 at (0,0,0) gives Peaking (0,-300,0) and Outside (0,-1300,0), and every slot
    /// starts at Outside.
    /// </summary>
    void SetupPonies() {
        for(int i = 0; i < Ponies.Length; i++) {
            PonyValues pVals = Ponies[i].GetComponent<PonyValues>();
            pVals.Home = Ponies[i].localPosition;
            switch (i) {
                case 0:
                    pVals.Peaking = Ponies[i].localPosition += Vector3.down * 300;
                    pVals.Outside = Ponies[i].localPosition += Vector3.down * 1000;
                    break;
                case 1:
                    pVals.Peaking = Ponies[i].localPosition += Vector3.left * 300;
                    pVals.Outside = Ponies[i].localPosition += Vector3.left * 1000;
                    break;
                case 2:
                    pVals.Peaking = Ponies[i].localPosition += Vector3.left * 300;
                    pVals.Outside = Ponies[i].localPosition += Vector3.left * 1000;
                    break;
                case 3:
                    pVals.Peaking = Ponies[i].localPosition += Vector3.right * 300;
                    pVals.Outside = Ponies[i].localPosition += Vector3.right * 1000;
                    break;
            }
            Ponies[i].localPosition = pVals.Outside;
        }
    }
    /// <summary>
    /// Setting PoniesScanned to 1 makes ShowPonies bring in only the host slot; GuestButtons[0] is
    /// activated through its sprite's GameObject.
    /// </summary>
    void StartOnGuests() {
        ScanningGuests = true;
        PoniesScanned = 1;

        // add host to current players
        MainController.instance.CurrentPlayers.Add(MainController.instance.CalendarHost);
        print("Slot " + MainController.instance.CurrentPlayers.Count + " Added: " + MainController.instance.CalendarHost + " Season " + MainController.instance.CalendarSeason);
        CreatePony(0, MainController.instance.CurrentPlayers[0]);
        ShowPonies();
        ScanButton.gameObject.SetActive(false);
        roulette.gameObject.SetActive(false);
        tk2dSprite scanButient = GuestButtons[0].GetComponent<tk2dSprite>();
        scanButient.gameObject.SetActive(true);

        ToGuestText();
        PlayButton.SetActive(true);
    }

    /// <summary>
    /// Reached from the main roulette's finish or from EnableScanIcon's two-second timer;
    /// unsubscribing is harmless when it was not subscribed.
    /// </summary>
    void GoToGuests() {
        roulette.OnSpinFinishCallback -= GoToGuests;
        ScanButton.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            DisableObject(ScanButton.gameObject);
        });
        roulette.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            DisableObject(roulette.gameObject);
        });
        // The first guest button starts at scale 0 and pops in after a 0.5 s delay, as the scan
        // button and roulette finish shrinking.
        GuestButtons[0].transform.localScale = Vector3.zero;
        GuestButtons[0].transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(0.5f);
        GuestButtons[0].gameObject.SetActive(true);
        ShowPonies();

        FG.SetActive(true);

        // Text fades out over 0.5 s, switches to the guest prompt, fades back in over 0.5 s, and
        // then StartGuestScreen sets ScanningGuests about 1 s after this call.
        Sequence textSequence = DOTween.Sequence();
        textSequence.Append(DOTween.ToAlpha(
            () => ScanText.color,
            x => ScanText.color = x,
            0f, 0.5f
        ).SetEase(Ease.InOutQuad));

        textSequence.AppendCallback(() =>
        {
            ToGuestText();
        });

        textSequence.Append(DOTween.ToAlpha(
            () => ScanText.color,
            x => ScanText.color = x,
            1f, 0.5f
        ).SetEase(Ease.InOutQuad));

        textSequence.AppendCallback(() =>
        {
            StartGuestScreen();
        });


        // The Play collider stays off while the button pops in (0.5 s delay plus 0.5 s), so it
        // can't be tapped mid-animation.
        if(PlayButton.activeSelf == false) {
            PlayButton.collider.enabled = false;
            PlayButton.transform.localScale = Vector3.zero;
            PlayButton.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(() =>
            {
                EnableCollider(PlayButton);

            });
            PlayButton.SetActive(true);
        }
    }
    void EnableCollider(GameObject obj)
    {
        obj.collider.enabled = true;
    }
    void DisableText()
    {
        DOTween.ToAlpha(
            () => ScanText.color,
            x => ScanText.color = x,
            0f, 0.25f
        ).SetEase(Ease.InOutQuad);
    }

    /// <summary>
    /// Loops over only the first PoniesScanned slots, so slots without a pony stay off-screen.
    /// </summary>
    void ShowPonies() {
        for(int i = 0; i < PoniesScanned; i++) {
            PonyValues pVals = Ponies[i].GetComponent<PonyValues>();
            Ponies[i].DOLocalMove(pVals.Home, 0.5f).SetEase(Ease.InOutBack);
        }
    }
    void HidePonies() {
        for(int i = 0; i < PoniesScanned; i++) {
            PonyValues pVals = Ponies[i].GetComponent<PonyValues>();
            Ponies[i].DOLocalMove(pVals.Peaking, 0.5f).SetEase(Ease.InOutBack);
        }
    }

    /// <summary>
    /// Exact string match against CurrentPlayers; a character already in the party is rejected.
    /// </summary>
    bool IsUniqueCharacter(string character) {
        return !MainController.instance.CurrentPlayers.Contains(character);
    }
    /// <summary>
    /// Adds the character to the party and fills the button's icon; returns false, changing
    /// nothing, when the character is already present. An empty code string is replaced by a random
    /// major character, which can itself be a duplicate.
    /// </summary>
    bool EnableScanIcon(tk2dUIItem item, string character, bool isGuest = false) {
        print ("EnableScanIcon: " + character);
        if(string.IsNullOrEmpty(character)) {
            character = SaveManager.MajorAvailableCharacters[UnityEngine.Random.Range(0, SaveManager.MajorAvailableCharacters.Length)];
        }

        if(IsUniqueCharacter(character) == false) {
            return false;
        }

        MainController.instance.CurrentPlayers.Add(character);

        print("Slot " + MainController.instance.CurrentPlayers.Count + " Added: " + character);

        MainController.instance.DidScanPony = true;
        // After the add, Count - 1 is the new player's slot: the host added first goes to slot 0,
        // and the third player to slot 2.
        CreatePony(MainController.instance.CurrentPlayers.Count - 1, character);
        // The collider is turned off so a filled slot can't start another scan.
        item.collider.enabled = false;

        SoundManager.PlaySound("sfx12_icon_pop", true);

        // Expects an "Icon" child; its texture comes from "Images/Ponies/<character>/Scan" and
        // ForceBuild rebuilds the sprite after its settings change.
        Transform icon = item.transform.Find("Icon");
        icon.localScale = Vector3.zero;
        tk2dSpriteFromTexture iconSprite = icon.GetComponent<tk2dSpriteFromTexture>();
        iconSprite.texture = Resources.Load("Images/Ponies/" + character + "/Scan") as Texture;
        iconSprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        iconSprite.spriteCollectionSize.pixelsPerMeter = 1.0f;
        iconSprite.ForceBuild();

        // For the host, the party season is read from the scanned code, so later scene names
        // depend on it.
        if(isGuest == false) {
            // to spin, get the season from the host pony
            MainController.instance.CalendarSeason = SaveManager.GetCodeSeason(scannedPonyCode);

            MainController.instance.DidScanHost = true;
            PoniesScanned++;

            CleanButton(PlayButton.GetComponent<tk2dUIItem>());
            icon.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(0.25f);

            // Tweening a local from 0 to 0 over 2 s serves only as a timer, giving the icon pop
            // time before GoToGuests runs.
            float TweenFloat = 0;
            DOTween.To(()=> TweenFloat, x=> TweenFloat = x, 0, 2f).OnComplete(GoToGuests);
        } else {
            CleanButton(PlayButton.GetComponent<tk2dUIItem>());
            icon.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(0.25f);

            float TweenFloat = 0;
            // Same two-second timer for guests, ending in CheckGuests.
            DOTween.To(()=> TweenFloat, x=> TweenFloat = x, 0, 2f).OnComplete(CheckGuests);
        }
        icon.gameObject.SetActive(true);

        return true;
    }

    void StartGuestScreen() {
        ScanningGuests = true;
        RestoreButton(PlayButton.GetComponent<tk2dUIItem>());
    }
    void ToGuestText()
    {
        ScanText.transform.localPosition = new Vector3(ScanText.transform.localPosition.x, 350, ScanText.transform.localPosition.z);
        SaveManager.SetLocalizedString("data", "scan_02", ScanText);
    }

    /// <summary>
    /// Ends the current guest slot; it runs from a guest scan's timer or a guest roulette's finish.
    /// </summary>
    void CheckGuests() {
        guestRoulettes[GuestsScanned].CleanAllCallbacks();
        // The roulette and button objects are copied into locals before GuestsScanned is
        // incremented. The OnComplete lambdas run later, and reading the counter then would point
        // at the next guest.
        GameObject disable = guestRoulettes[GuestsScanned].gameObject;
        guestRoulettes[GuestsScanned].transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                DisableObject(disable);
            }
        );

        GameObject disableScan = GuestButtons[GuestsScanned].gameObject;
        GuestButtons[GuestsScanned].transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                DisableObject(disableScan);
            }
        );
        PoniesScanned++;
        GuestsScanned++;
        ShowPonies();
        // Once every guest button has been used, the party starts; otherwise the mode set by Play
        // picks the next step.
        if(GuestsScanned >= GuestButtons.Length) {
            StartCoroutine(GoToParty());
        } else if(isGuestRoulette) {
            StartSpinning(GuestsScanned);
        }
        else
        {
            StartNextScan(GuestsScanned);
        }
    }

    /// <summary>
    /// The two-second wait lets the last pony settle before loading begins.
    /// </summary>
    IEnumerator GoToParty()
    {
        yield return new WaitForSeconds(2f);

        // Load in recap data...
        // If its a new host or a new season, none of this matters.
        string day = DateTime.Now.DayOfWeek.ToString().ToUpper();
        // Saved recap is discarded for a new host party, or on a Sunday in season 1 or 2;
        // otherwise both seasons' progress is loaded from the save.
        if (MainController.instance.scanMode == MainController.ScanMode.Host || (MainController.instance.CalendarSeason == 1 && day == "SUNDAY") || (MainController.instance.CalendarSeason == 2 && day == "SUNDAY"))
        {
            MainController.instance.PartyLocationsVisited = new List<string>();
            MainController.instance.CurrentHatsCompletion = 0;

            MainController.instance.DidEarnXP = false;
            MainController.instance.DidCompleteParty = false;
            MainController.instance.DidUnlockItems = false;

            MainController.instance.PartyLocationsVisited_Season2 = new List<string>();
            MainController.instance.CurrentHatsCompletion_Season2 = 0;

            MainController.instance.DidEarnXP_Season2 = false;
            MainController.instance.DidCompleteParty_Season2 = false;
            MainController.instance.DidUnlockItems_Season2 = false;
        }
        else
        {
            MainController.instance.PartyLocationsVisited = SaveManager.Get_Party_LocationsVisited();
            MainController.instance.CurrentHatsCompletion = SaveManager.Get_Party_CurrentHatsCompletion();

            MainController.instance.DidEarnXP = SaveManager.Get_Party_DidEarnXP();
            MainController.instance.DidCompleteParty = SaveManager.Get_Party_DidCompleteParty();
            MainController.instance.DidUnlockItems = SaveManager.Get_Party_DidUnlockItems();
            // Item lists are reloaded only when items were unlocked; otherwise SaveManager's
            // current lists stay as they are.
            if (MainController.instance.DidUnlockItems == true)
            {
                SaveManager.FoodItems = SaveManager.Get_Party_FoodItems();
                SaveManager.DrinkItems = SaveManager.Get_Party_DrinkItems();
                SaveManager.FavorItems = SaveManager.Get_Party_FavorItems();
            }

            MainController.instance.PartyLocationsVisited_Season2 = SaveManager.Get_Party_LocationsVisited_Season2();
            MainController.instance.CurrentHatsCompletion_Season2 = SaveManager.Get_Party_CurrentHatsCompletion_Season2();

            MainController.instance.DidEarnXP_Season2 = SaveManager.Get_Party_DidEarnXP_Season2();
            MainController.instance.DidCompleteParty_Season2 = SaveManager.Get_Party_DidCompleteParty_Season2();
            MainController.instance.DidUnlockItems_Season2 = SaveManager.Get_Party_DidUnlockItems_Season2();
            if (MainController.instance.DidUnlockItems_Season2 == true)
            {
                SaveManager.FoodItems_Season2 = SaveManager.Get_Party_FoodItems_Season2();
                SaveManager.DrinkItems_Season2 = SaveManager.Get_Party_DrinkItems_Season2();
                SaveManager.FavorItems_Season2 = SaveManager.Get_Party_FavorItems_Season2();
            }
        }

        SoundManager.LoadSFX("Common");
        // Loads the common effects and those of the party leader, who is always CurrentPlayers[0].
        SoundManager.LoadSFX(MainController.instance.CurrentPlayers[0]);


        // The handler is subscribed and the count zeroed before any load starts, so completions
        // arriving during the loop are still counted.
        SoundManager.OnVOLoadFinishCallback += VOLoaded;
        VOLoadedCount = 0;
        foreach(string character in MainController.instance.CurrentPlayers) {
            if(SaveManager.LANGUAGEINCLUDED == true) {
                SoundManager.LoadVoiceOver(character);
            } else {
                SoundManager.LoadVoiceOverBundle(character);
            }
        }

        // Bundles are cleaned up right after the loads are requested; only the
        // non-included-language path uses them.
        if(SaveManager.LANGUAGEINCLUDED == false) {
            AssetBundleManager.instance.CleanupLoadedBundles();
        }
    }

    /// <summary>
    /// Voice-over loads finished so far for the current party.
    /// </summary>
    int VOLoadedCount = 0;
    /// <summary>
    /// Transitions only when every player's voice-over has reported; with four players the fourth
    /// call fades out. Celestia as leader uses her own landing scene in any season. Season 1 and 2
    /// choose a generic or named scene, and season 2 adds the "_Season2" suffix; with any other
    /// season number no scene is loaded.
    /// </summary>
    void VOLoaded()
    {
        VOLoadedCount++;
        if (VOLoadedCount >= MainController.instance.CurrentPlayers.Count)
        {
            SoundManager.OnVOLoadFinishCallback -= VOLoaded;

            List<string> Generics = new List<string>(SaveManager.MinorAvailableCharacters);
            string partyLeader = MainController.instance.CurrentPlayers[0];

            if (partyLeader == "PrincessCelestia")
            {
                MainController.instance.FadeOutToSceneParty(partyLeader + "-Landing", 0f, true);
            }
            else if (MainController.instance.CalendarSeason == 1)
            {
                if (Generics.Contains(partyLeader))
                {
                    MainController.instance.FadeOutToSceneParty("Generic-Landing", 0f, true);
                }
                else
                {
                    MainController.instance.FadeOutToSceneParty(partyLeader + "-Landing", 0f, true);
                }
            }
            else if (MainController.instance.CalendarSeason == 2)
            {
                if (Generics.Contains(partyLeader))
                {
                    MainController.instance.FadeOutToSceneParty("Generic-Landing_Season2", 0f, true);
                }
                else
                {
                    MainController.instance.FadeOutToSceneParty(partyLeader + "-Landing_Season2", 0f, true);
                }
            }
        }
    }

    /// <summary>
    /// Play is restored only after the next guest button finishes its 0.25 s delay and 0.25 s
    /// pop-in.
    /// </summary>
    void StartNextScan(int guest) {
        GuestButtons[guest].transform.localScale = Vector3.zero;
        GuestButtons[guest].transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetDelay(0.25f).OnComplete(() => {
            RestoreButton(PlayButton.GetComponent<tk2dUIItem>());
        });
        GuestButtons[guest].gameObject.SetActive(true);
    }
    /// <summary>
    /// Later roulettes pop in to 0.75 scale and spin with 0.5; the first appears at once and spins
    /// with 0.25.
    /// </summary>
    void StartSpinning(int guest) {
        if(firstGuest == false) {
            guestRoulettes[guest].transform.localScale = Vector3.zero;
            guestRoulettes[guest].transform.DOScale(Vector3.one * 0.75f, 0.25f).SetEase(Ease.OutQuad).SetDelay(0.25f);
            guestRoulettes[guest].gameObject.SetActive(true);

            guestRoulettes[guest].StartSpin(0.5f);
        } else {
            firstGuest = false;

            guestRoulettes[guest].gameObject.SetActive(true);
            guestRoulettes[guest].StartSpin(0.25f);
        }

        // Callbacks are cleared before subscribing so each roulette ends in exactly one
        // CheckGuests call.
        guestRoulettes[guest].CleanAllCallbacks();
        guestRoulettes[guest].OnSpinFinishCallback += CheckGuests;
        // The guest's scan button is hidden while its roulette decides.
        GuestButtons[guest].gameObject.SetActive(false);
    }
    #endregion
    void DisableObject(GameObject obj) {
        obj.SetActive(false);
    }

    /// <summary>
    /// Debug-build host picker that lists each character whose landing scene is in the build;
    /// picking one skips scanning through DebugPonies.
    /// </summary>
    void OnGUI() {
        if (!SaveManager.DebugBuild) return;
        if (GUIEnabled == false) return;

        GUILayout.BeginArea(new Rect(0, Screen.height * 0.25f, 250, 500));
        scroller = GUILayout.BeginScrollView(scroller, GUILayout.Height(400));

        if (GUIScan == true)
        {
            GUILayout.BeginHorizontal();
            GUI.skin.label.normal.textColor = Color.black;
            GUILayout.Label("Select your host!");
            GUI.skin.label.normal.textColor = Color.white;
            GUILayout.EndHorizontal();
            string tempString;
            foreach (string pony in SaveManager.MajorAvailableCharacters)
            {
                tempString = "";
                    // An asterisk marks a host whose landing scene exists but whose Game, Photo or
                    // Table scene does not; season 2 checks the shared Game scene with the
                    // suffixed Photo and Table.
                    if (CheckSceneExists(pony, "Landing"))
                    {
                        if (!CheckSceneExists(pony, "Game") || !CheckSceneExists(pony, "Photo") || !CheckSceneExists(pony, "Table"))
                        {
                            tempString = "*";
                        }
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button(pony + tempString, GUILayout.Width(200), GUILayout.Height(50)))
                        {
                            DebugPonies(1, pony);
                        }
                        GUILayout.EndHorizontal();
                    }
                    if (CheckSceneExists(pony, "Landing_Season2"))
                    {
                        if (!CheckSceneExists(pony, "Game") || !CheckSceneExists(pony, "Photo_Season2") || !CheckSceneExists(pony, "Table_Season2"))
                        {
                            tempString = "*";
                        }
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button(pony + tempString + " (S2)", GUILayout.Width(200), GUILayout.Height(50)))
                        {
                            DebugPonies(2, pony);
                        }
                        GUILayout.EndHorizontal();
                    }
            }

            // Only minor characters in MinorHostCharacters_Season1 get a season 1 generic button;
            // every minor character gets a season 2 generic button when "Generic-Landing_Season2"
            // is in the build.
            List<string> Generics = new List<string>(SaveManager.MinorHostCharacters_Season1);
            foreach (string pony in SaveManager.MinorAvailableCharacters)
            {
                tempString = "";
                if (Generics.Contains(pony))
                {
                    if (CheckSceneExists("Generic", "Landing"))
                    {
                        if (!CheckSceneExists("Generic", "Game") || !CheckSceneExists("Generic", "Photo") || !CheckSceneExists("Generic", "Table"))
                        {
                            tempString = "*";
                        }
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button(pony + tempString + " (Generic)", GUILayout.Width(200), GUILayout.Height(50)))
                        {
                            DebugPonies(1, pony);
                        }
                        GUILayout.EndHorizontal();
                    }
                } //END OF SEASON 1 GENERICS
                if (CheckSceneExists("Generic", "Landing_Season2"))
                {
                    if (!CheckSceneExists("Generic", "Game") || !CheckSceneExists("Generic", "Photo_Season2") || !CheckSceneExists("Generic", "Table_Season2"))
                    {
                        tempString = "*";
                    }
                    GUILayout.BeginHorizontal();
                    if (GUILayout.Button(pony + tempString + " (Generic) (S2)", GUILayout.Width(200), GUILayout.Height(50)))
                    {
                        DebugPonies(2, pony);
                    }
                    GUILayout.EndHorizontal();
                }
            } // END OF EACH MINOR PONY
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUI.skin.label.normal.textColor = Color.black;
            GUILayout.Label("Loading Party...");
            GUI.skin.label.normal.textColor = Color.white;
            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Builds "&lt;pony&gt;-&lt;sceneName&gt;", for example "Generic-Landing_Season2", and asks
    /// whether that scene can be loaded.
    /// </summary>
    private bool CheckSceneExists(string pony, string sceneName)
    {
        return (Application.CanStreamedLevelBeLoaded(pony + "-" + sceneName));
    }

    /// <summary>
    /// Fills a party without scanning: the chosen host, unlocked with code 0, plus three random
    /// unique guests. Each guest has a 25% chance of being a minor character, and a pick is redrawn
    /// until it is not already in the party. No pony heads are created, and the party starts
    /// through GoToParty.
    /// </summary>
    private void DebugPonies(int season, string host)
    {
        GUIScan = false;

        MainController.instance.CalendarSeason = season;

        MainController.instance.CurrentPlayers.Add(host);
        print ("Slot " + MainController.instance.CurrentPlayers.Count + " Added: " + host);

        SaveManager.SetPonyUnlocked(host, 0, true);

        for (int i = 0; i < 3; i++)
        {
            string TestCharacter = "";
            if(UnityEngine.Random.value < 0.25f) {
                TestCharacter = SaveManager.MinorAvailableCharacters[UnityEngine.Random.Range(0, SaveManager.MinorAvailableCharacters.Length)];
                while (IsUniqueCharacter(TestCharacter) == false)
                {
                    TestCharacter = SaveManager.MinorAvailableCharacters[UnityEngine.Random.Range(0, SaveManager.MinorAvailableCharacters.Length)];
                }
            } else {
                TestCharacter = SaveManager.MajorAvailableCharacters[UnityEngine.Random.Range(0, SaveManager.MajorAvailableCharacters.Length)];
                while (IsUniqueCharacter(TestCharacter) == false)
                {
                    TestCharacter = SaveManager.MajorAvailableCharacters[UnityEngine.Random.Range(0, SaveManager.MajorAvailableCharacters.Length)];
                }
            }

            MainController.instance.CurrentPlayers.Add(TestCharacter);
            print("Slot " + MainController.instance.CurrentPlayers.Count + " Added: " + TestCharacter);
        }

        StartCoroutine(GoToParty());
    }
}
