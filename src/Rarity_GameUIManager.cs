/*
 * Runs a four-needle stitching minigame. Start hides the needles below their home spots and builds
 * a randomly chosen design, dealing its four stitch paths out to needle slots 0 to 3. StartGame
 * then slides the needles home and makes them clickable. Each click, from a player or from
 * ActionGameAI, detaches that needle's handler, reveals the next stitch and tweens the needle onto
 * it, and NeedleTweenComplete advances the needle's CurrentPath and reattaches the handler until
 * the path is done. Finishing order sets each slot's score; once all four finish, the completed
 * pattern fades in and EndDelay leads into EndGame, which animates the tally and passes the winner
 * to GoToEnding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Rarity_GameUIManager : GameUIManager
{
    /// <summary>
    /// Needle objects indexed by slot; each needs Rarity_Needle and tk2dUIItem components and a
    /// BG/Icon child, and its index should match the needle's Slot and its PonySlots entry, since
    /// AI clicks use the index while spools use Slot.
    /// </summary>
    public Transform[] Needles;
    /// <summary>
    /// Resource names of the design prefabs under Images/Game; the size table in
    /// NeedleTweenComplete has one row per entry, in the same order.
    /// </summary>
    private string[] Designs = new string[] { "DesignA", "DesignB", "DesignC", "DesignD", "DesignE" };
    /// <summary>
    /// Index into Designs picked in CreateDesign; NeedleTweenComplete also uses it to load the
    /// Rarity texture numbered ChosenDesign + 1 and to pick its size row.
    /// </summary>
    private int ChosenDesign;
    private Transform Design;

    public Rarity_Spool[] Spools;
    /// <summary>
    /// Fraction of each slot's path already stitched, clamped to 1 and shown on that slot's spool.
    /// </summary>
    private float[] Percentages = new float[4];
    /// <summary>
    /// Score per slot, set once when that needle finishes; a slot that never finishes keeps 0 and
    /// gets an empty bar in EndGame.
    /// </summary>
    private int[] PlayerItems = new int[4];
    /// <summary>
    /// Count of finished needles; it sets the next finisher's score and triggers the completed
    /// pattern when it reaches 4.
    /// </summary>
    private int NeedlesComplete = 0;

    public GameObject PathMask;
    public Transform DesignCompletePattern;
    public Transform DesignHolder;
    public tk2dSlicedSprite Overlay;

    /// <summary>
    /// Local offset of each pony's cutie-mark icon on its needle badge, keyed by pony name;
    /// GenerateMark uses the indexer, so a pony missing from this table throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<string, Vector2> MarkPositions = new Dictionary<string, Vector2>();

    /// <summary>
    /// Per-stitch tween duration for each slot, filled at the end of CreateDesign.
    /// </summary>
    private float travelTime1 = 0;
    private float travelTime2 = 0;
    private float travelTime3 = 0;
    private float travelTime4 = 0;
    /// <summary>
    /// Per-stitch duration given to the longest path; shorter paths get proportionally less.
    /// </summary>
    private float speed = .1f;

    /// <summary>
    /// Each maps a stitch's world position to the stitch object revealed when the needle reaches
    /// it; the order in which the keys come out is the stitch order.
    /// </summary>
    private Dictionary<Vector2, GameObject> path1;
    private Dictionary<Vector2, GameObject> path2;
    private Dictionary<Vector2, GameObject> path3;
    private Dictionary<Vector2, GameObject> path4;

    /// <summary>
    /// Fill colour per slot, index 0 to 3, applied to every stitch spline of that slot's path.
    /// </summary>
    private Color[] ColorSlots = new Color[]{
        new Color(138f/255f, 198f/255f, 83f/255f, 1f),
        new Color(1f, 66f/255f, 182f/255f, 1f),
        new Color(1f, 246f/255f, 41f/255f, 1f),
        new Color(57/255f, 208f/255f, 1), 
    };

    public Rarity_GameUIManager()
    {

    }

    protected override void Start() {
        MarkPositions = new Dictionary<string, Vector2>(){
            {"AppleJack", new Vector2(-4, 1)},
            {"RainbowDash", new Vector2(3, 5)},
            {"TwilightSparkle", new Vector2(5, -1)},
            {"PinkiePie", new Vector2(5, 0)},
            {"Fluttershy", new Vector2(4, -2)},
            {"Rarity", new Vector2(1, 4)},
            {"Blossomforth", new Vector2(4, 4)}, 
            {"Buttonbelle", new Vector2(-1, 6)}, 
            {"CocoPommel", new Vector2(3, 0)}, 
            {"LilyBlossom", new Vector2(3, -3)}, 
            {"PrincessCadence", new Vector2(3, 2)}, 
            {"PrincessCelestia", new Vector2(3, 2)},
            {"Trixie", new Vector2(3, 2)}, 
            {"NurseRedheart", new Vector2(3, 3)}, 
            {"StarlightGlimmer", new Vector2(2, 2)}, 
            {"PurseyPink", new Vector2(2, 4)},
            {"FlowerWishes", new Vector2(4, 4)}, 
            {"AmberWaves", new Vector2(0, 0)}, 
            {"Cheerilee", new Vector2(2, -2)},
            {"CherryBerry", new Vector2(3, 3)}, 
            {"Coloratura", new Vector2(4, 4)}, 
            {"JewelJoy", new Vector2(0, 0)},
            {"PhotoFinish", new Vector2(2, 2)}, 
            {"Pretzel", new Vector2(2, 2)}, 
            {"PrincessFlurryHeart", new Vector2(2, 2)}, 
            {"PrincessLuna", new Vector2(2, 2)},
            {"RoyalRibbon", new Vector2(2, 2)}, 
            {"SapphireShores", new Vector2(0, 0)}, 
            {"SeaSwirl", new Vector2(0, 0)}, 
            {"WildFlower", new Vector2(-5, 5)}, 
        };

        // SetupNeedles has to run first, because it records the HomePos that the slide-in in
        // EnableNeedles returns to.
        SetupNeedles();
        CreateDesign();
        // Bounds for the AI click pacing used by the base class.
        AIActionSpeedMin = .25f;
        AIActionSpeedMax = .4f;
        base.Start();
    }

    /// <summary>
    /// Loads the pony's thumbnail cutie mark onto the needle's BG/Icon child, tints BG with the
    /// pony's colour and places the icon at the pony's offset from MarkPositions, at z -1.
    /// </summary>
    private void GenerateMark(Transform Needle, string pony){
        tk2dSpriteFromTexture icon = Needle.Find("BG").Find("Icon").GetComponent<tk2dSpriteFromTexture>();
        tk2dSprite bg = Needle.Find("BG").GetComponent<tk2dSprite>();
        icon.texture = Resources.Load("Images/Ponies/"+pony+"/CutieMark-Thumb") as Texture;
        icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        icon.spriteCollectionSize.pixelsPerMeter = 1f;
        icon.ForceBuild();
        bg.color = SaveManager.CharacterColors[pony];
        Vector2 plotPoint = MarkPositions[pony];
        icon.transform.localPosition = new Vector3(plotPoint.x, plotPoint.y, -1);
    }

    protected override void StartGame() {
        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, -1f));
        RemoveTimers();

        EnableNeedles();
        base.StartGame();
    }

    /// <summary>
    /// Runs when a needle's slide-in ends: setting isEnabled starts its idle-hint timer, and
    /// subscribing lets clicks reach HandleNeedleClick.
    /// </summary>
    private void EnableBtn(tk2dUIItem item){
        item.GetComponent<Rarity_Needle>().isEnabled = true;
        item.OnClickUIItem += HandleNeedleClick;
    }

    private void EnableNeedles() {
        for(int i = 0; i < Needles.Length; i++){
            // The badge for needle i comes from PonySlots[i], so slot order ties each needle to a
            // player.
            GenerateMark(Needles[i], PonySlots[i]);
            tk2dUIItem item = Needles[i].GetComponent<tk2dUIItem>();
            Rarity_Needle Needle = Needles[i].GetComponent<Rarity_Needle>();
            // The needle stays unclickable until it reaches HomePos; item is a fresh local on each
            // pass, so each callback enables its own needle.
            Needles[i].DOMove(Needle.HomePos, 1f ).SetEase(Ease.OutCubic).OnComplete(()=>{EnableBtn(item);});
        }
    }

    private void SetupNeedles(){
        for(int i = 0; i < Needles.Length; i++){
            Rarity_Needle Needle = Needles[i].GetComponent<Rarity_Needle>();
            // Store the placed position as home, then push the needle 300 units back along its own
            // down direction so EnableNeedles can slide it in.
            Needle.HomePos = Needles[i].position;
            Needles[i].position = Needles[i].position + (Needles[i].transform.up * -300f);
        }
    }

    private void CreateDesign() {
        ChosenDesign = UnityEngine.Random.Range(0,Designs.Length);

        // The prefab is placed under DesignHolder at z 200 and must contain child groups named 1
        // to 4, one per stitch path.
        GameObject newDesign = Instantiate(Resources.Load("Images/Game/"+Designs[ChosenDesign])) as GameObject;
        newDesign.name = Designs[ChosenDesign];
        newDesign.transform.parent = DesignHolder;
        newDesign.transform.localPosition = new Vector3(0,0,200f);
        Design = newDesign.transform;

        // Names of the path groups not yet assigned; each slot takes one at random and removes it,
        // so the four slots get four different paths in shuffled order.
        List<string> availablePaths = new List<string>();
        availablePaths.Add("1");
        availablePaths.Add("2");
        availablePaths.Add("3");
        availablePaths.Add("4");
        int c = 0;

        //First needle path
        path1 = new Dictionary<Vector2, GameObject>();
        c = UnityEngine.Random.Range(0, availablePaths.Count);
        // Every child of the group must carry a Rarity_StitchesPath whose globalPositions and
        // objects arrays line up by index; Add throws ArgumentException if a position repeats
        // anywhere in the group.
        foreach (Transform trans in Design.Find(availablePaths[c])){
            Rarity_StitchesPath spline = trans.GetComponent<Rarity_StitchesPath>();
            for(int i = 0; i < spline.globalPositions.Length; i++){
                path1.Add(spline.globalPositions[i], spline.objects[i]);
            }
            // Each grandchild is a stitch spline: recolour it with this slot's colour and hide it
            // until the needle reaches it.
            foreach(Transform t in trans){
                t.GetComponent<RageSpline>().SetFillColor1(ColorSlots[0]);
                t.GetComponent<RageSpline>().RefreshMesh();
                t.gameObject.SetActive(false);
            }
        }
        availablePaths.RemoveAt(c);

        //Second needle path
        path2 = new Dictionary<Vector2, GameObject>();
        // Repeats the first path's steps for slot 1; the third and fourth blocks do the same with
        // colours 2 and 3.
        c = UnityEngine.Random.Range(0, availablePaths.Count);
        foreach (Transform trans in Design.Find(availablePaths[c])){
            Rarity_StitchesPath spline = trans.GetComponent<Rarity_StitchesPath>();
            for(int i = 0; i < spline.globalPositions.Length; i++){
                path2.Add(spline.globalPositions[i], spline.objects[i]);
            }
            foreach(Transform t in trans){
                t.GetComponent<RageSpline>().SetFillColor1(ColorSlots[1]);
                t.GetComponent<RageSpline>().RefreshMesh();
                t.gameObject.SetActive(false);
            }
        }
        availablePaths.RemoveAt(c);

        //Third needle path
        path3 = new Dictionary<Vector2, GameObject>();
        c = UnityEngine.Random.Range(0, availablePaths.Count);
        foreach (Transform trans in Design.Find(availablePaths[c])){
            Rarity_StitchesPath spline = trans.GetComponent<Rarity_StitchesPath>();
            for(int i = 0; i < spline.globalPositions.Length; i++){
                path3.Add(spline.globalPositions[i], spline.objects[i]);
            }
            foreach(Transform t in trans){
                t.GetComponent<RageSpline>().SetFillColor1(ColorSlots[2]);
                t.GetComponent<RageSpline>().RefreshMesh();
                t.gameObject.SetActive(false);
            }
        }
        availablePaths.RemoveAt(c);

        //Fourth needle path
        path4 = new Dictionary<Vector2, GameObject>();
        c = UnityEngine.Random.Range(0, availablePaths.Count);
        foreach (Transform trans in Design.Find(availablePaths[c])){
            Rarity_StitchesPath spline = trans.GetComponent<Rarity_StitchesPath>();
            for(int i = 0; i < spline.globalPositions.Length; i++){
                path4.Add(spline.globalPositions[i], spline.objects[i]);
            }
            foreach(Transform t in trans){
                t.GetComponent<RageSpline>().SetFillColor1(ColorSlots[3]);
                t.GetComponent<RageSpline>().RefreshMesh();
                t.gameObject.SetActive(false);
            }
        }
        availablePaths.RemoveAt(c);

        // Longest path length, used to scale each slot's time per stitch.
        int maxCount = 0;
        if(path1.Count > maxCount) { maxCount = path1.Count; }
        if(path2.Count > maxCount) { maxCount = path2.Count; }
        if(path3.Count > maxCount) { maxCount = path3.Count; }
        if(path4.Count > maxCount) { maxCount = path4.Count; }

        // Example: lengths 40, 20, 30 and 40 give 0.1, 0.05, 0.075 and 0.1 s per stitch.
        travelTime1 = (float)path1.Count / (float)maxCount * speed;
        travelTime2 = (float)path2.Count / (float)maxCount * speed;
        travelTime3 = (float)path3.Count / (float)maxCount * speed;
        travelTime4 = (float)path4.Count / (float)maxCount * speed;
    }

    private void HandleNeedleClick(tk2dUIItem clickedItem) {
        // Detaching first makes extra clicks, human or AI, do nothing until NeedleTweenComplete
        // reattaches the handler.
        clickedItem.OnClickUIItem -= HandleNeedleClick;
        Rarity_Needle Needle = clickedItem.GetComponent<Rarity_Needle>();
        Needle.RemoveIdle();

        Transform NeedleIcon = Needle.transform.Find("Needle");

        // Restart the needle graphic's jab: stop any running one, reset it to its rest spot, then
        // move to (5,5) and back over two 0.1 s yoyo loops.
        DOTween.Kill(NeedleIcon);
        NeedleIcon.localPosition = new Vector3(0f,0f,NeedleIcon.localPosition.z);
        NeedleIcon.DOLocalMove(new Vector3(5f,5f,NeedleIcon.localPosition.z), 0.1f ).SetEase(Ease.OutCubic).SetLoops(2,LoopType.Yoyo);

        switch(Needle.Slot) {
            case 0:
                // Progress counts stitches done before this one, so CurrentPath 5 on a 20-stitch
                // path shows 0.25.
                Percentages[Needle.Slot] = (float)Needle.CurrentPath / (float)path1.Count;
                break;
            case 1:
                Percentages[Needle.Slot] = (float)Needle.CurrentPath / (float)path2.Count;
                break;
            case 2:
                Percentages[Needle.Slot] = (float)Needle.CurrentPath / (float)path3.Count;
                break;
            case 3:
                Percentages[Needle.Slot] = (float)Needle.CurrentPath / (float)path4.Count;
                break;
        }

        if(Percentages[Needle.Slot] >= 1){
            Percentages[Needle.Slot] = 1f;
        }

        Spools[Needle.Slot].SetPercent(Percentages[Needle.Slot], true);
        NeedleTween(clickedItem);
    }

    /// <summary>
    /// Reveals the stitch at the needle's CurrentPath and moves the needle onto it.
    /// </summary>
    private void NeedleTween(tk2dUIItem clickedItem){
        List<Vector2> pathOrder = new List<Vector2>();
        Rarity_Needle Needle = clickedItem.GetComponent<Rarity_Needle>();
        switch(Needle.Slot) {
            case 0:
                // The key list is rebuilt on each call, and its order is the order in which the
                // dictionary yields its keys.
                pathOrder = new List<Vector2>(path1.Keys);
                path1[pathOrder[Needle.CurrentPath]].SetActive(true);
                break;
            case 1:
                pathOrder = new List<Vector2>(path2.Keys);
                path2[pathOrder[Needle.CurrentPath]].SetActive(true);
                break;
            case 2:
                pathOrder = new List<Vector2>(path3.Keys);
                path3[pathOrder[Needle.CurrentPath]].SetActive(true);
                break;
            case 3:
                pathOrder = new List<Vector2>(path4.Keys);
                path4[pathOrder[Needle.CurrentPath]].SetActive(true);
                break;
        }
        SoundManager.PlaySound("sfx_games_rarity_01",HostPony, true, true, 0, UnityEngine.Random.Range(.9f, 1.1f), .2f, false);
        // Each needle moves with its own path's time per stitch.
        float travelTime = new float[] { travelTime1, travelTime2, travelTime3, travelTime4 }[Needle.Slot];
        // The needle's own z is kept, so only x and y follow the stitch; completion hands control
        // to NeedleTweenComplete.
        clickedItem.transform.DOMove(new Vector3(pathOrder[Needle.CurrentPath].x, pathOrder[Needle.CurrentPath].y, clickedItem.transform.position.z), travelTime ).SetEase(Ease.OutCubic).OnComplete(()=>{NeedleTweenComplete(clickedItem);});
    }

    /// <summary>
    /// Runs after each stitch and either rearms the needle or finishes it.
    /// </summary>
    private void NeedleTweenComplete(tk2dUIItem clickedItem){
        Rarity_Needle Needle = clickedItem.GetComponent<Rarity_Needle>();

        int keyCount = 0;
        switch(Needle.Slot) {
            case 0:
                keyCount = path1.Count;
                break;
            case 1:
                keyCount = path2.Count;
                break;
            case 2:
                keyCount = path3.Count;
                break;
            case 3:
                keyCount = path4.Count;
                break;
        }
        SoundManager.PlaySound("sfx_games_rarity_02",HostPony, true, true, 0, UnityEngine.Random.Range(.9f, 1.1f), .2f, false);
        // CurrentPath becomes the index of the next stitch; once it reaches the path length, the
        // needle is done.
        Needle.CurrentPath++;
        if(Needle.CurrentPath < keyCount){
            clickedItem.OnClickUIItem += HandleNeedleClick;
        } else {
            // Finish: fill the spool, send the needle home, stop its idle hint and play the slot's
            // voice line.
            Spools[Needle.Slot].SetPercent(1, true);
            clickedItem.transform.DOMove(Needle.HomePos, 0.5f ).SetEase(Ease.OutCubic);
            Needle.isEnabled = false;
            Needle.RemoveIdle();
            SpeechBubbleUIManager.instance.PlayVO(Needle.Slot, "19");
            // Finishing order sets the score: the first needle done gets 25, then 20, 15 and 10.
            PlayerItems[Needle.Slot] = 25 - (5*NeedlesComplete);
            NeedlesComplete++;
            // The activeSelf check keeps the ending sequence from starting twice.
            if (NeedlesComplete >= 4 && !DesignCompletePattern.gameObject.activeSelf) {
                // The overlay fades in over 1 s while the finished pattern is prepared.
                DOTween.ToAlpha(() => Overlay.color, x => Overlay.color = x, 1f, 1f).SetEase(Ease.OutCubic);
                tk2dSpriteFromTexture icon = DesignCompletePattern.GetComponent<tk2dSpriteFromTexture>();
                icon.texture = Resources.Load("Images/Game/Rarity"+(ChosenDesign + 1)) as Texture;
                icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
                icon.spriteCollectionSize.pixelsPerMeter = 1f;
                icon.ForceBuild();
                // Width and height per design, in Designs order, passed to ScaleTexture.
                Vector2[] sizes = {
                    new Vector2(1453,1170),
                    new Vector2(1903,1068),
                    new Vector2(2020,1466),
                    new Vector2(1527,1029),
                    new Vector2(1678,1154),
                };

                icon.GetComponent<AutoScaleTexture>().ScaleTexture((float)sizes[ChosenDesign].x, (float)sizes[ChosenDesign].y);

                DesignCompletePattern.localScale = Vector3.one * .9f;

                tk2dSprite endingItem = DesignCompletePattern.GetComponent<tk2dSprite>();
                // The pattern starts transparent and fades in after 0.5 s; DesignComplete runs
                // once it is fully opaque.
                endingItem.color = new Color(1f, 1f, 1f, 0f);
                DOTween.ToAlpha(() => endingItem.color, x => endingItem.color = x, 1f, 1f).SetDelay(.5f).SetEase(Ease.OutCubic).OnComplete(DesignComplete);
                DesignCompletePattern.gameObject.SetActive(true);
            }
        }
    }

    private void DesignComplete() {

        StartCoroutine(EndDelay());
    }

    /// <summary>
    /// Fanfare and confetti, then a 3 s pause before the results.
    /// </summary>
    private IEnumerator EndDelay() {
        SoundManager.PlaySound("sfx_games_fanfare_04",true, true, 0, 1f, 1f, true);
        MainController.instance.BlastConfetti();
        yield return new WaitForSeconds(3);

        EndGame();
    }

    /// <summary>
    /// Shows the results tally, then calls GoToEnding with the top scorer.
    /// </summary>
    protected override void EndGame() {
        if (!gameStarted)
        {
            return;
        }

        base.EndGame();

        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("GameEnding"), false, -1f));

        // Highest score wins; the strict comparison leaves ties with the lowest slot, and slot 0
        // wins if nobody scored.
        int Winner = 0;
        int BestItemCount = 0;
        
        for(int i = 0; i < PlayerItems.Length; i++){
            if(PlayerItems[i] > BestItemCount){
                BestItemCount = PlayerItems[i];
                Winner = i;
            }
        }

        Ending.Find("Tally").localPosition = TallyPosition;
        Ending.Find("Tally").DOLocalMoveX(0, 1).SetEase(Ease.OutQuad).OnComplete(() => { PlaceEndIcons(); });

        // EndTime grows as each row is set up, staggering the rows: 2 s more after a row with a
        // score, 0.5 s otherwise.
        float StartTime = .5f;
        float EndTime = .5f;

        float spoolLength = 1f;
        for(int i = 0; i < PlayerItems.Length; i++){
            tk2dSpriteFromTexture icon = Ending.Find("Tally").Find("Tally"+i).Find("Icon").GetComponent<tk2dSpriteFromTexture>();
            icon.texture = Resources.Load("Images/Ponies/"+PonySlots[i]+"/Thumbnail") as Texture;
            icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
            icon.spriteCollectionSize.pixelsPerMeter = 1f;
            icon.ForceBuild();

            AnimateEndIcon(i, StartTime, spoolLength + EndTime);

            tk2dTextMesh txt = Ending.Find("Tally").Find("Tally"+i).Find("Text").GetComponent<tk2dTextMesh>();

            if(PlayerItems[i] > 0){
                float StartPos = -265;
                float EndPos = 325;
                // The bar travels up to 590 units from -265, scaled by the score over the
                // winner's, so 20 against 25 lands at -265 + 472 = 207.
                float MovePosition = Mathf.Abs(StartPos) + Mathf.Abs(EndPos);
                float PlayerPercent = (float)PlayerItems[i] / (float)PlayerItems[Winner];

                Ending.Find("Tally").Find("Tally"+i).Find("Bar").localPosition = new Vector3( 0, StartPos, 1);
                Rarity_EndSpool endspool = Ending.Find("Tally").Find("Tally"+i).GetComponent<Rarity_EndSpool>();
                // The bar waits for its row's delay and refreshes the row's Rarity_EndSpool on
                // every update of the move.
                Ending.Find("Tally").Find("Tally"+i).Find("Bar").DOLocalMoveY(StartPos + (MovePosition * PlayerPercent), 2 ).SetEase(Ease.OutQuad).SetDelay(spoolLength + EndTime + StartTime).OnUpdate(()=>{UpdateSpool(endspool);});

                txt.text = "+0";
                // itemCount is a new local for each row, so each counter tween and its text update
                // use their own value.
                int itemCount = 0;
                DOTween.To(()=> itemCount, x => itemCount = x, PlayerItems[i], 2 ).OnUpdate(() => {UpdateText(txt, itemCount);}).SetEase(Ease.OutQuad).SetDelay(spoolLength + EndTime + StartTime);
                EndTime += 1.5f;

                EndTime += StartTime;
            } else {
                // A row with no score keeps its bar at the bottom and shows +0.
                Ending.Find("Tally").Find("Tally"+i).Find("Bar").localPosition = new Vector3( 0, -265, 1);
                txt.text = "+0";
                EndTime += StartTime;
            }
        }

        tk2dSlicedSprite fade = Ending.Find("Fade").GetComponent<tk2dSlicedSprite>();
        fade.color = new Color(0f, 0f, 0f, 0f);
        DOTween.ToAlpha(() => fade.color, x => fade.color = x, .75f, .5f).SetEase(Ease.OutQuad);

        Ending.gameObject.SetActive(true);
        float TweenFloat = 0f;
        // A tween from 0 to 0 serves only as a timer: GoToEnding fires EndTime + 3 s later, so
        // with four scoring rows EndTime ends at 8.5 and the wait is 11.5 s.
        DOTween.To(()=> TweenFloat, x => TweenFloat = x, 0, EndTime+3).OnComplete(()=>{GoToEnding(Winner);});
    }

    private void UpdateSpool(Rarity_EndSpool endspool){
        endspool.UpdatePercent();
    }

    protected override void ActionGameAI(int slot, GameAIData data) {
        // AI turns are plain clicks on the slot's needle, so they follow the same handler gating
        // as a player's.
        Needles[slot].GetComponent<tk2dUIItem>().SimulateClick();

        base.ActionGameAI(slot, data);
    }

    /// <summary>
    /// Every branch ends in base.Update, so this override behaves like the base one.
    /// </summary>
    protected override void Update() {
        if (!gameStarted) {
            base.Update();
            return;
        }
        if (gamePaused) {
            base.Update();
            return;
        }

        base.Update();
    }
}
