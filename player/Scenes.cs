// The scene list the start hands to the engine stand-in. The scene files are not in the project: each entry builds its
// scene's root objects with the game's real classes, inactive, sets only the inspector values the code needs in order to
// run (chiefly the buttons that the click handlers' cases name), then activates them. Nothing about looks or layout.
// The first entry is the first scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    public static List<EngineHost.Scene> All()
    {
        List<EngineHost.Scene> scenes = new List<EngineHost.Scene>
        {
            new EngineHost.Scene("Start", () => Root("GooglePlayController", typeof(GooglePlayController))),
            FateExampleScene(),
            new EngineHost.Scene("Init", () =>
            {
                // The sound manager makes its own sources from the sounds that ship (none do).
                EngineHost.Activate(EngineHost.NotPlaceholder(EngineHost.SceneObject("SoundManager", typeof(SoundManager))));
                Root("SaveManager", typeof(SaveManager));
                GameObject init = EngineHost.SceneObject("Init", typeof(InitController));
                // English ships with the game; the other languages' packs come from the bundle server.
                init.GetComponent<InitController>().IncludedLanguages = new[] { "en" };
                init.GetComponent<InitController>().BundlesToDownload = new[] { "vo", "fonts" };
                EngineHost.Activate(init);
            }),
            new EngineHost.Scene("Splash", () =>
            {
                // The persistent managers: MainController keeps its whole object across scene loads.
                GameObject main = EngineHost.SceneObject("MainController", typeof(MainController));
                // The unlock popup's two buttons exist before the level-up tutorial points at them.
                GameObject popup = (GameObject)EngineHost.BlankAsset(typeof(GameObject), "PopupUnlock");
                GameObject popupBG = EngineHost.SceneChild(popup, "BG");
                EngineHost.SceneChild(popupBG, "ConfirmLevelButton", typeof(tk2dUIItem));
                EngineHost.SceneChild(popupBG, "ConfirmItemButton", typeof(tk2dUIItem));
                main.GetComponent<MainController>().PopupUnlock = popup;
                // The loading pun shows on the fader, which is hidden between fades.
                GameObject fader = EngineHost.SceneChild(main, "fader");
                main.GetComponent<MainController>().fader = fader.transform;
                main.GetComponent<MainController>().punText = EngineHost.SceneChild(fader, "punText", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
                EngineHost.SceneChild(main, "HighlightManager", typeof(HighlightManager));
                TutorialManager tutorial = EngineHost.SceneChild(main, "TutorialManager", typeof(TutorialManager)).GetComponent<TutorialManager>();
                // The bubble hangs from anchors at the screen's top and bottom edges.
                tutorial.UpperAnchor = EngineHost.SceneChild(main, "UpperAnchor").transform;
                tutorial.LowerAnchor = EngineHost.SceneChild(main, "LowerAnchor").transform;
                EngineHost.SceneChild(main, "AssetBundleManager", typeof(AssetBundleManager));
                GameObject bubbles = EngineHost.SceneChild(main, "SpeechBubbleUIManager", typeof(SpeechBubbleUIManager));
                bubbles.GetComponent<SpeechBubbleUIManager>().SpeechBubbles = Children(bubbles, "SpeechBubble", 4);
                EngineHost.Activate(main);
            }),
            new EngineHost.Scene("Title", () => Screen<TitleUIManager>("TitleUIManager", "PlayButton")),
            new EngineHost.Scene("Loading", () => Root("Loading", typeof(LoadingController))),
        };
        // Each part of the game's scenes is in its own file under Scenes/.
        scenes.AddRange(HomeScenes());
        scenes.AddRange(ScanScenes());
        scenes.AddRange(LandingScenes());
        scenes.AddRange(TableScenes());
        scenes.AddRange(GameScenes());
        scenes.AddRange(MoreGameScenes());
        scenes.AddRange(PhotoScenes());
        scenes.AddRange(CollectionScenes());
        return scenes;
    }

    /// <summary>A root object holding the given scripts, activated at once.</summary>
    static GameObject Root(string name, params Type[] components)
    {
        GameObject go = EngineHost.SceneObject(name, components);
        EngineHost.Activate(go);
        return go;
    }

    /// <summary>A screen's manager with the buttons its click handler's cases name, activated.</summary>
    static T Screen<T>(string name, params string[] buttons) where T : UIManager
    {
        return Screen<T>(name, null, buttons);
    }

    /// <summary>A screen's manager with its buttons and the other inspector values that setup gives it, activated.
    /// Only the party's screens have a pull-out menu.</summary>
    static T Screen<T>(string name, Action<T> setup, params string[] buttons) where T : UIManager
    {
        return Screen<T>(name, false, setup, buttons);
    }

    /// <summary>A party screen's manager: as Screen, with the pull-out menu (its prefab is a blank one holding PulloutMenu).</summary>
    static T PartyScreen<T>(string name, Action<T> setup, params string[] buttons) where T : UIManager
    {
        return Screen<T>(name, true, setup, buttons);
    }

    static T Screen<T>(string name, bool pullout, Action<T> setup, params string[] buttons) where T : UIManager
    {
        GameObject go = EngineHost.SceneObject(name, typeof(T));
        T ui = go.GetComponent<T>();
        if (!pullout)
        {
            EngineHost.LeaveEmpty(ui, "PulloutPrefab");
        }
        ui.items = buttons.Select(b => EngineHost.SceneChild(go, b, typeof(tk2dUIItem)).GetComponent<tk2dUIItem>()).ToArray();
        setup?.Invoke(ui);
        EngineHost.Activate(go);
        return ui;
    }

    /// <summary>A child of a scene object holding one script, which it answers.</summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        return EngineHost.SceneChild(parent, name, typeof(T)).GetComponent<T>();
    }

    /// <summary>A blank prefab outside the scene, holding the given components.</summary>
    static GameObject Prefab(string name, params Type[] components)
    {
        GameObject prefab = (GameObject)EngineHost.BlankAsset(typeof(GameObject), name);
        foreach (Type t in components)
        {
            prefab.AddComponent(t);
        }
        return prefab;
    }

    /// <summary>A prefab outside the scene holding the given parts and nothing else, for art whose parts the code tests.</summary>
    static GameObject BarePrefab(string name, params Type[] parts)
    {
        return EngineHost.NotPlaceholder(Prefab(name, parts));
    }

    /// <summary>A child, of a prefab or a scene object, holding the given parts and nothing else (the code fills it).</summary>
    static GameObject BarePart(GameObject parent, string name, params Type[] parts)
    {
        return EngineHost.NotPlaceholder(EngineHost.SceneChild(parent, name, parts));
    }

    /// <summary>Seat i's corner (top left, top right, bottom left, bottom right) at the given distances from the middle.</summary>
    static Vector3 Seat(int i, float x, float y)
    {
        return new Vector3(i % 2 == 0 ? -x : x, i < 2 ? y : -y, 0f);
    }

    /// <summary>Numbered children, such as the four seats: "Seat1".."Seat4".</summary>
    static Transform[] Children(GameObject parent, string prefix, int count)
    {
        return Enumerable.Range(1, count).Select(i => EngineHost.SceneChild(parent, prefix + i).transform).ToArray();
    }
}
