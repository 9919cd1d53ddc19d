/*
 * Plays a one-shot reveal animation when a pony code is scanned, then hands off either to a
 * Rainbows sequence or straight to the OnComplete callback. Start must run first: it records the
 * centre position, hides the effect objects and gives each twinkle a random scale. ScanFound
 * resolves the code through SaveManager, loads the cutie mark and optional ScanPony prefab, and
 * labels the name. It then starts Play, a coroutine that times DOTween effects before a white
 * cover fades in and DestroyContents removes most child visuals. The played flag makes every later
 * scan a no-op once playback has begun.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Text.RegularExpressions;

public class HeartScan : MonoBehaviour
{
    public delegate void OnCompleteCallback();

    /// <summary>
    /// When true, Play goes from the glowing heart straight to the white fade, leaving out the
    /// burst, rays, hearts, flares, mark and middle twinkle.
    /// </summary>
    public bool skip = false;

    public Rainbows rainbows;
    public ZapparHandler zappar;

    public tk2dSprite   heartBlack;
    public tk2dSprite   heartWhiteGlow;
    public tk2dSprite   heartWhite;
    public StarBurst    starBurst;
    public tk2dSprite   glow;
    public Transform    rays;

    public tk2dSprite   flareA;
    public tk2dSprite   flareB;
    public tk2dSprite   flareC;

    public tk2dSprite   mark;
    public tk2dTextMesh ponyname;
    public Transform    markTwinkles;
    public tk2dSprite   middleTwinkle;

    public tk2dBaseSprite white;

    /// <summary>
    /// Set by Play before its first yield, so it is already true when ScanFound's StartCoroutine
    /// call returns.
    /// </summary>
    private bool played = false;
    /// <summary>
    /// World position captured in Start; each spawned heart moves toward it.
    /// </summary>
    private Vector3 originalCenter;

    private bool ShowPony;
    private bool ShowItem;

    public OnCompleteCallback OnComplete;

    /// <summary>
    /// Flips between 1 and -1 after each spawned heart, so successive hearts turn +45 and -45
    /// degrees.
    /// </summary>
    private int heartSpawnDirection = 1;

    /// <summary>
    /// White with zero alpha, the starting colour for fade-in tweens so they rise from invisible.
    /// </summary>
    private Color clear = new Color(1f, 1f, 1f, 0f);

    /// <summary>
    /// Called by Play once the white cover has faded in, so the removals are hidden; heartBlack,
    /// starBurst and white are left in the scene.
    /// </summary>
    private void DestroyContents()
    {
        Object.Destroy(heartWhiteGlow.gameObject);
        Object.Destroy(heartWhite.gameObject);
        Object.Destroy(glow.gameObject);

        Object.Destroy(rays.gameObject);

        Object.Destroy(flareA.gameObject);
        Object.Destroy(flareB.gameObject);
        Object.Destroy(flareC.gameObject);

        Object.Destroy(mark.gameObject);

        Object.Destroy(middleTwinkle.gameObject);

        Object.Destroy(markTwinkles.gameObject);
    }

    // Use this for initialization
    void Start ()
    {
        originalCenter = transform.position;

        heartWhiteGlow.gameObject.SetActive(false);
        heartWhite.gameObject.SetActive(false);
        glow.gameObject.SetActive(false);

        rays.gameObject.SetActive(false);

        flareA.gameObject.SetActive(false);
        flareB.gameObject.SetActive(false);
        flareC.gameObject.SetActive(false);

        mark.gameObject.SetActive(false);
        middleTwinkle.gameObject.SetActive(false);


        white.gameObject.SetActive(false);

        // Twinkles start transparent so ShowMark can fade them in; each gets a random scale from
        // 0.25 to 1.
        foreach(Transform child in markTwinkles)
        {
            Twinkle twinkle = child.GetComponent<Twinkle>();

            if(twinkle != null)
            {
                twinkle.scale = Random.Range(0.25f, 1f);
                twinkle.sprite.color = clear;
            }
        }

        markTwinkles.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update ()
    {
        // After DestroyContents, Unity's null comparison on destroyed objects is true, so these
        // checks stop the rotation without errors; both spin 90 degrees per second about z.
        if(middleTwinkle != null)
        {
            middleTwinkle.transform.Rotate(0f, 0f, -90f * Time.deltaTime);
        }

        if(rays != null)
        {
            rays.Rotate(0f, 0f, -90f * Time.deltaTime);
        }
    }


    public void ScanFound(long ponyCode)
    {
        if(!played)
        {
            string ponyScanned = CheckCode(ponyCode);

            StartCoroutine(Play(ponyScanned));
        }
    }

    /// <summary>
    /// Builds the visuals for the scanned pony before Play starts; ShowPony is true only when
    /// SaveManager reports the pony is still locked.
    /// </summary>
    private string CheckCode(long ponyCode)
    {
        print("Setup scannedPonyCode: " + ponyCode);

        string ponyScanned = SaveManager.GetCode(ponyCode);

        ShowPony = false;




        //Show pony.
        SetPony(ponyScanned);

        if(!SaveManager.GetPonyUnlocked(ponyScanned))
        {
            print("Unlocking Pony...");

            ShowPony = true;
        }

        // The stored name is split into words and uppercased, e.g. "PinkPony2" becomes "Pink Pony
        // 2", then "PINK PONY 2".
        ponyname.text = SplitCamelCase(SaveManager.GetCorrectedPonyName(ponyScanned)).ToUpper();
        ponyname.color = SaveManager.CharacterBGColors[ponyScanned];
        

        return ponyScanned;
    }

    /// <summary>
    /// Inserts a space before each capital followed by a lowercase letter, each capital or digit
    /// run ending the string or preceding such a pair, and each digit run, but never at the start
    /// of the string.
    /// </summary>
    private string SplitCamelCase(string str)
    {
        return Regex.Replace(str, @"(?<a>(?<!^)((?:[A-Z][a-z])|(?:(?<!^[A-Z]+)[A-Z0-9]+(?:(?=[A-Z][a-z])|$))|(?:[0-9]+)))", " ${a}");
    }

    private void SetPony(string ponyName)
    {
        tk2dSpriteFromTexture spriteImage = mark.GetComponent<tk2dSpriteFromTexture>();

        // The texture, anchor and pixelsPerMeter are changed first, and ForceBuild then rebuilds
        // the sprite from them; pixelsPerMeter of 1 makes one texture pixel one unit.
        spriteImage.texture = Resources.Load("Images/Ponies/" + ponyName + "/CutieMark-Thumb") as Texture;

        spriteImage.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        spriteImage.spriteCollectionSize.pixelsPerMeter = 1f;
        
        spriteImage.ForceBuild();

        //Expand sprite 2x when used in this context.

        tk2dSprite sprite = mark.GetComponent<tk2dSprite>();

        // ShowMark reads this doubled scale as its base size.
        sprite.scale = Vector3.one * 2f;




        //Specific Scan Pony.
        GameObject original = Resources.Load("Images/Ponies/" + ponyName + "/ScanPony") as GameObject;

        // Resources.Load yields null when the pony has no ScanPony prefab, so this step is
        // optional.
        if(original != null)
        {
            GameObject scanPony = Instantiate(original) as GameObject;

            scanPony.name = "ScanPony";

            scanPony.transform.parent = rainbows.rainbowLast.transform;

            // The copy's local transform is set from the prefab's values after re-parenting, so it
            // sits at the same spot relative to rainbowLast.
            scanPony.transform.localPosition = original.transform.localPosition;
            scanPony.transform.localRotation = original.transform.localRotation;
            scanPony.transform.localScale = original.transform.localScale;
        }
    }

    /// <summary>
    /// Without skip, the waits add up to 0.75 + 0.25 + 0.75 + 0.125 + 2 + 0.25 = 4.125 s before the
    /// white fade; with skip it is 0.75 s.
    /// </summary>
    private IEnumerator Play(string ponyName)
    {
        SoundManager.StopMusic();
        SoundManager.PlaySound("sfx_heart_scan_01", true, true, 0f, 1f, 0.5f, true);

        played = true;

        heartBlack.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.75f);
        //  heartwhite fade in with bright glow behind.
        heartWhiteGlow.gameObject.SetActive(true);

        if(!skip)
        {
            yield return new WaitForSeconds(0.25f);

            starBurst.Burst();

            yield return new WaitForSeconds(0.75f);

            //  rays burst out,
            //      rotate slow

            rays.gameObject.SetActive(true);

            // The inspector scale is saved, zeroed and tweened back, so the rays grow from nothing
            // over 0.66 s; glow and middleTwinkle use the same pattern.
            Vector3 startScale = rays.localScale;
            rays.localScale = Vector3.zero;

            rays.DOScale(startScale, 0.66f).SetEase(Ease.InOutQuad);


            glow.gameObject.SetActive(true);

            startScale = glow.scale;
            glow.scale = Vector3.zero;

            DOTween.To(() => glow.scale, x => glow.scale = x, startScale, 0.66f).SetEase(Ease.InOutQuad);



            // Runs alongside this coroutine, spawning six hearts 0.25 s apart.
            StartCoroutine(SpawnHearts());

            yield return new WaitForSeconds(0.125f);

            //  flares,
            Flares();

            //  cutie mark (twinkles around)
            ShowMark();

            yield return new WaitForSeconds(2f);

            middleTwinkle.gameObject.SetActive(true);

            startScale = middleTwinkle.scale;
            middleTwinkle.scale = Vector3.zero;

            DOTween.To(() => middleTwinkle.scale, x => middleTwinkle.scale = x, startScale, 0.5f).SetEase(Ease.InQuad);

            yield return new WaitForSeconds(0.25f);
        }
        



        // The white cover's own alpha is the fade target; the 0.5 s wait outlasts the 0.25 s fade,
        // so the cover is opaque before DestroyContents runs.
        white.gameObject.SetActive(true);
        Color startColor = white.color;
        white.color = clear;

        DOTween.ToAlpha(() => white.color, x => white.color = x, startColor.a, 0.25f).SetEase(Ease.InQuad);



        yield return new WaitForSeconds(0.5f);


        DestroyContents();

        yield return new WaitForSeconds(0.5f);


        //If Scanning Pony of Player. Scan Locked. Show new Locked Pony.
        if (ShowPony || ShowItem)
        {
            // Voice-over for the pony comes either from bundled resources or from an asset bundle,
            // after which loaded bundles are released.
            if(SaveManager.LANGUAGEINCLUDED)
            {
                SoundManager.LoadVoiceOver(ponyName);
            }
            else
            {
                SoundManager.LoadVoiceOverBundle(ponyName);
                AssetBundleManager.instance.CleanupLoadedBundles();
            }

            SoundManager.PlaySound("sfx_scan_success", true, true, 0f, 1f, 0.75f, true);
            zappar.zappar.StopCamera();


            // Subscribed before rainbows.Play so the completion event cannot be missed;
            // RainbowsComplete removes the handler.
            rainbows.OnComplete += RainbowsComplete;
            rainbows.Play(ponyName);
        }
        else
        {
            if (OnComplete != null) OnComplete();
        }
    }

    private void RainbowsComplete()
    {
        // Unsubscribing first means a later Rainbows completion will not call this handler again.
        rainbows.OnComplete -= RainbowsComplete;

        if (OnComplete != null) OnComplete();
    }

    private IEnumerator SpawnHearts()
    {
        for(int i = 0; i < 6; i++)
        {
            SpawnHeart();

            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Clones heartWhite 0.1 units lower in z and moves it to originalCenter over 0.9 s while it
    /// turns 45 degrees. It grows to scale 4 over 1 s, and the clone is destroyed when that longest
    /// tween ends.
    /// </summary>
    private void SpawnHeart()
    {
        Vector3 startPosition = originalCenter;
        startPosition.z = heartWhite.transform.position.z - 0.1f;


        tk2dSprite heart = Instantiate(heartWhite) as tk2dSprite;

        heart.transform.name = "heart";

        heart.gameObject.SetActive(true);

        heart.transform.parent = transform;

        heart.transform.position = heartWhite.transform.position - Vector3.forward * 0.1f;
        heart.transform.localRotation = Quaternion.identity;
        
        heart.transform.DOMove(startPosition, 0.9f).SetEase(Ease.InOutQuad);
        heart.transform.DOLocalRotate(new Vector3(0f, 0f, 45f * heartSpawnDirection), 0.9f).SetEase(Ease.InOutQuad);
        DOTween.To(() => heart.scale, x => heart.scale = x, Vector3.one * 4f, 1f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                DestroyObject(heart.gameObject);
            }
        );

        heartSpawnDirection *= -1;
    }

    /// <summary>
    /// Each flare fades in over 0.2 s and drifts for 2 s; after a 2 s delay it fades out over 0.2
    /// s, ending at 2.2 s.
    /// </summary>
    private void Flares()
    {
        flareA.gameObject.SetActive(true);
        flareB.gameObject.SetActive(true);
        flareC.gameObject.SetActive(true);



        flareA.color = clear;
        flareB.color = clear;
        flareC.color = clear;


        DOTween.ToAlpha(() => flareA.color, x => flareA.color = x, 1f, 0.2f).SetEase(Ease.InOutQuad);
        DOTween.ToAlpha(() => flareB.color, x => flareB.color = x, 1f, 0.2f).SetEase(Ease.InOutQuad);
        DOTween.ToAlpha(() => flareC.color, x => flareC.color = x, 1f, 0.2f).SetEase(Ease.InOutQuad);

        DOTween.ToAlpha(() => flareA.color, x => flareA.color = x, 0f, 0.2f).SetEase(Ease.InOutQuad).SetDelay(2f);
        DOTween.ToAlpha(() => flareB.color, x => flareB.color = x, 0f, 0.2f).SetEase(Ease.InOutQuad).SetDelay(2f);
        DOTween.ToAlpha(() => flareC.color, x => flareC.color = x, 0f, 0.2f).SetEase(Ease.InOutQuad).SetDelay(2f);



        // A and B move 100 units in opposite diagonals; C only moves 10.
        flareA.transform.DOLocalMove(flareA.transform.localPosition + new Vector3(100f, 100f, 0f), 2f).SetEase(Ease.InOutQuad);
        flareB.transform.DOLocalMove(flareB.transform.localPosition + new Vector3(-100f, -100f, 0f), 2f).SetEase(Ease.InOutQuad);
        flareC.transform.DOLocalMove(flareC.transform.localPosition + new Vector3(10f, 10f, 0f), 2f).SetEase(Ease.InOutQuad);
    }

    /// <summary>
    /// Fades in the twinkles and animates the cutie mark as one DOTween sequence.
    /// </summary>
    private void ShowMark()
    {
        markTwinkles.gameObject.SetActive(true);

        foreach(Transform child in markTwinkles)
        {
            Twinkle twinkle = child.GetComponent<Twinkle>();

            if(twinkle != null)
            {
                DOTween.ToAlpha(() => twinkle.sprite.color, x => twinkle.sprite.color = x, 1f, 0.2f).SetEase(Ease.InOutQuad);
            }
        }


        // Needs the object to have at least four ancestors; the mark is moved up to the fourth one
        // with its local scale reset.
        mark.transform.parent = transform.parent.parent.parent.parent;
        mark.transform.localScale = Vector3.one;


        Vector3 endPosition = Vector3.zero;
        endPosition.z = mark.transform.position.z;

        // Moves to the world origin on x and y, keeping its current z, over 0.5 s.
        mark.transform.DOMove(endPosition, 0.5f).SetEase(Ease.OutQuad);

        Sequence s = DOTween.Sequence();

        mark.gameObject.SetActive(true);

        // Read after SetPony set it to 2. The sequence grows it from 0 to 2 while fading in (0.5
        // s), then to 2.4 (1.7 s), then to 6 while fading out (0.2 s): 2.4 s in all.
        Vector3 startScale = mark.scale;

        mark.color = clear;
        mark.scale = Vector3.zero;

        s.Append(DOTween.ToAlpha(() => mark.color, x => mark.color = x, 1f, 0.5f).SetEase(Ease.OutQuad));
        s.Join(DOTween.To(() => mark.scale, x => mark.scale = x, startScale, 0.5f).SetEase(Ease.OutQuad));

        s.Append(DOTween.To(() => mark.scale, x => mark.scale = x, startScale * 1.2f, 1.7f).SetEase(Ease.Linear));

        s.Append(DOTween.ToAlpha(() => mark.color, x => mark.color = x, 0f, 0.2f).SetEase(Ease.InQuad));
        s.Join(DOTween.To(() => mark.scale, x => mark.scale = x, startScale * 3f, 0.2f).SetEase(Ease.InQuad));

        s.Play();

    }

    /// <summary>
    /// Used by the heart tweens' completion so an already-destroyed object is skipped.
    /// </summary>
    private void DestroyObject(GameObject obj)
    {
        if(obj != null)
        {
            Destroy(obj);
        }
    }
}
