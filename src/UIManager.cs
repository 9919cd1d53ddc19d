/*
 * Serves as the base scene UI controller. It routes tk2dUIItem click, press and release events to
 * virtual handlers that tween button scale with DOTween. Awake subscribes Init to the
 * MainController fade-in, and Start zeroes the animated buttons and grows them back then or on
 * fade-in. It also adds a pullout menu chosen by scene name. A Zappar scan flow unlocks the found
 * pony and then fades to another scene, and subclasses use CleanButton and RestoreButton to detach
 * or reattach one button.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public ZapparHandler zapparPrefab;
    protected ZapparHandler zapparFallback;
    /// <summary>
    /// These buttons start at zero scale and grow to full size, at Start if AnimateOnStart is set,
    /// otherwise after the fade-in.
    /// </summary>
    public tk2dUIItem[] animateItems;
    public tk2dUIItem[] items;
    /// <summary>
    /// These items always get press and release scaling, even when UpDown is false.
    /// </summary>
    public tk2dUIItem[] forcedupdownitems;
    public bool UpDown = true; //true
    public float DownScale = 0.9f; //0.9
    public bool AnimateOnStart;
    public GameObject PulloutPrefab;
    /// <summary>
    /// Static, so every UIManager shares it. It is created on the first click of a named item.
    /// </summary>
    private static Dictionary<string, int> sa;

    protected virtual void OnEnable()
    {
        if (items != null)
        {
            foreach (tk2dUIItem u in items)
            {
                u.OnClickUIItem += HandleClick;
                if (UpDown)
                {
                    u.OnDownUIItem += HandleDown;
                    u.OnUpUIItem += HandleUp;
                }
            }
        }
        if (forcedupdownitems != null)
        {
            foreach (tk2dUIItem v in forcedupdownitems)
            {
                v.OnClickUIItem += HandleClick;
                v.OnDownUIItem += HandleDown;
                v.OnUpUIItem += HandleUp;
            }
        }
    }

    protected virtual void OnDisable()
    {
        if (items != null)
        {
            foreach (tk2dUIItem w in items)
            {
                // All three handlers are removed whatever UpDown is, and removing a delegate that
                // was never added does nothing.
                w.OnClickUIItem -= HandleClick;
                w.OnDownUIItem -= HandleDown;
                w.OnUpUIItem -= HandleUp;
            }
        }
        if (forcedupdownitems != null)
        {
            foreach (tk2dUIItem x in forcedupdownitems)
            {
                x.OnClickUIItem -= HandleClick;
                x.OnDownUIItem -= HandleDown;
                x.OnUpUIItem -= HandleUp;
            }
        }
    }

    /// <summary>
    /// Adds press and release handling only. Calling it twice subscribes twice, so each handler
    /// would then run twice.
    /// </summary>
    protected void RestoreButtonUpDown(tk2dUIItem clickedItem)
    {
        clickedItem.OnDownUIItem += HandleDown;
        clickedItem.OnUpUIItem += HandleUp;
    }

    protected void RestoreButton(tk2dUIItem clickedItem)
    {
        // Cleaning first prevents double subscription if the handlers were still attached.
        CleanButton(clickedItem);
        clickedItem.OnClickUIItem += HandleClick;
        clickedItem.OnDownUIItem += HandleDown;
        clickedItem.OnUpUIItem += HandleUp;
        if(clickedItem.GetComponent<ConfettiButton>()) clickedItem.GetComponent<ConfettiButton>().enabled = true;
    }

    protected void CleanButton(tk2dUIItem clickedItem)
    {
        clickedItem.OnClickUIItem -= HandleClick;
        clickedItem.OnDownUIItem -= HandleDown;
        clickedItem.OnUpUIItem -= HandleUp;
        // ConfettiButton checks enabled in its click handler, so disabling it stops the confetti.
        if (clickedItem.GetComponent<ConfettiButton>()) clickedItem.GetComponent<ConfettiButton>().enabled = false;
    }

    protected virtual void HandleClick(tk2dUIItem clickedItem)
    {
        string name = clickedItem.name;
        if (name != null)
        {
            if (sa == null)
            {
                sa = new Dictionary<string, int>(0);
            }
            int num;
            if (sa.TryGetValue(name, out num)){}
        }
    }

    protected virtual void HandleDown(tk2dUIItem clickedItem)
    {
        // Killing any running tween first stops the press tween from fighting a release tween
        // still in progress.
        clickedItem.transform.DOKill();
        clickedItem.transform.DOScale(Vector3.one * 0.9f, 0.1f);
    }

    protected virtual void HandleUp(tk2dUIItem clickedItem)
    {
        clickedItem.transform.DOKill();
        // OutBack with overshoot 10 swings past full size before settling.
        clickedItem.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack, 10);
    }

    protected virtual void Awake()
    {
        // Callbacks left by other objects are cleared before Init subscribes, and Init removes
        // itself, so it runs once per fade-in.
        SoundManager.CleanAllCallbacks();
        MainController.instance.CleanAllFadeInCallbacks();
        MainController.instance.OnFadeInCallback += Init;
    }

    protected virtual void Start()
    {
        // Scales are zeroed before AnimateButtons may grow them in the same Start.
        SetupButtons();
        SetupPullout();
        if (AnimateOnStart) AnimateButtons();
    }

    protected virtual void Init()
    {
        MainController.instance.OnFadeInCallback -= Init;
        if (!AnimateOnStart) AnimateButtons();
    }

    protected virtual void UseMultitouch()
    {
        // A tk2dUIManager must exist in the scene. With none, the cast gives null and the
        // assignment throws.
        tk2dUIManager tk2dUIManager = FindObjectOfType(typeof(tk2dUIManager)) as tk2dUIManager;
        tk2dUIManager.UseMultiTouch = true;
    }

    protected virtual string SplitCamelCase(string str)
    {
        // Inserts a space before each inner capitalised word, upper-case or digit run, or digit
        // group. For example, "HelloWorld" becomes "Hello World" and "Level2" becomes "Level 2".
        return Regex.Replace(str, "(?<a>(?<!^)((?:[A-Z][a-z])|(?:(?<!^[A-Z]+)[A-Z0-9]+(?:(?=[A-Z][a-z])|$))|(?:[0-9]+)))", " ${a}");
    }

    private void SetupPullout()
    {
        if (PulloutPrefab == null)
        {
            return;
        }
        GameObject gameObject = Instantiate(PulloutPrefab) as GameObject;
        gameObject.name = "PulloutMenu";
        // The menu is parented under this controller at its local origin.
        gameObject.transform.parent = base.transform;
        gameObject.transform.localPosition = Vector3.zero;
        PulloutMenu component = gameObject.GetComponent<PulloutMenu>();
        // The first matching scene-name suffix wins, checked in the order Landing, Table, Game,
        // Photo. With no match, the prefab's TypeOfMenu stays.
        if (MainController.instance.loadedScene.IndexOf("-Landing") != -1)
        {
            component.TypeOfMenu = PulloutMenu.MenuType.Landing;
        }
        else if (MainController.instance.loadedScene.IndexOf("-Table") != -1)
        {
            component.TypeOfMenu = PulloutMenu.MenuType.Table;
        }
        else if (MainController.instance.loadedScene.IndexOf("-Game") != -1)
        {
            component.TypeOfMenu = PulloutMenu.MenuType.Game;
        }
        else if (MainController.instance.loadedScene.IndexOf("-Photo") != -1)
        {
            component.TypeOfMenu = PulloutMenu.MenuType.Photo;
        }
    }

    private void SetupButtons()
    {
        if (animateItems == null)
        {
            return;
        }
        foreach (tk2dUIItem uiItem in animateItems)
        {
            uiItem.transform.localScale = Vector3.zero;
        }
    }

    private void AnimateButtons()
    {
        if (animateItems == null)
        {
            return;
        }
        foreach (tk2dUIItem uiItem in animateItems)
        {
            uiItem.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBack, 2);
        }
    }

    protected virtual void StartScanning()
    {
        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("Scanning"), false, -1f));
        // Any earlier scanner is destroyed first so only one exists and its OnComplete handler is
        // dropped.
        DestroyZappar();
        zapparFallback = Instantiate(zapparPrefab) as ZapparHandler;
        zapparFallback.Setup();
        zapparFallback.gameObject.SetActive(true);
        // StopScanning runs when this scanner completes.
        zapparFallback.OnComplete += StopScanning;
        zapparFallback.TransitionToScanning();
    }

    protected virtual void StopScanning()
    {
        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, -1f));
        // Unlocking happens only when a scanner exists and didClose is false. Otherwise the flow
        // fades straight back to the previous scene.
        if (zapparFallback != null && !zapparFallback.didClose)
        {
            string code = SaveManager.GetCode(zapparFallback.foundPonyCode);
            SaveManager.SetPonyUnlocked(code, zapparFallback.foundPonyCode, true);
            // Other unlock callbacks are cleared so ScanningComplete is the only listener when the
            // unlock popup finishes.
            MainController.instance.CleanAllUnlockCallbacks();
            MainController.instance.OnUnlockPopupCallback += ScanningComplete;
            MainController.instance.UnlockScan(code, zapparFallback.foundPonyCode);
        }
        else MainController.instance.FadeOutToScene(MainController.instance.previousScene, 0f);
        // The scanner is destroyed before ScanningComplete runs, which is fine because that method
        // reads only MainController.
        DestroyZappar();
    }

    private void ScanningComplete()
    {
        MainController.instance.OnUnlockPopupCallback -= ScanningComplete;
        // Coming from Home leads to Goodies; any other scene is returned to.
        if (MainController.instance.previousScene == "Home")
            MainController.instance.FadeOutToScene("Goodies", 0f);
        else
            MainController.instance.FadeOutToScene(MainController.instance.previousScene, 0f);
    }

    protected virtual void DestroyZappar()
    {
        if (zapparFallback != null)
        {
            // Setting the field to null makes repeat calls do nothing. UnloadUnusedAssets then
            // frees the assets the destroyed scanner no longer references.
            zapparFallback.Cleanup();
            zapparFallback.OnComplete -= StopScanning;
            Destroy(zapparFallback.gameObject);
            zapparFallback = null;
            Resources.UnloadUnusedAssets();
        }
    }
}
