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
            new EngineHost.Scene("Home", () => Screen<HomeUIManager>("HomeUIManager", ui =>
            {
                // The map shows one of four trains by weekday.
                ui.WorldMap = EngineHost.SceneChild(ui.gameObject, "WorldMap", typeof(MapZoom)).GetComponent<MapZoom>();
                ui.WorldMap.Trains = Children(ui.WorldMap.gameObject, "Train", 4);
                // The mailbox holds three letters, Mail1 to Mail3, and nothing else.
                ui.Mail = EngineHost.NotPlaceholder(EngineHost.SceneChild(ui.gameObject, "Mail")).transform;
                Children(ui.Mail.gameObject, "Mail", 3);
            }, "MailButton", "PhotosButton", "PartyButton", "GoodiesButton", "ScanButton", "CreditsButton")),
        };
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

    /// <summary>A screen's manager with its buttons and the other inspector values that setup gives it, activated.</summary>
    static T Screen<T>(string name, Action<T> setup, params string[] buttons) where T : UIManager
    {
        GameObject go = EngineHost.SceneObject(name, typeof(T));
        T ui = go.GetComponent<T>();
        // Only the party's screens have a pull-out menu; they set their own.
        EngineHost.LeaveEmpty(ui, "PulloutPrefab");
        ui.items = buttons.Select(b => EngineHost.SceneChild(go, b, typeof(tk2dUIItem)).GetComponent<tk2dUIItem>()).ToArray();
        setup?.Invoke(ui);
        EngineHost.Activate(go);
        return ui;
    }

    /// <summary>Numbered children, such as the four seats: "Seat1".."Seat4".</summary>
    static Transform[] Children(GameObject parent, string prefix, int count)
    {
        return Enumerable.Range(1, count).Select(i => EngineHost.SceneChild(parent, prefix + i).transform).ToArray();
    }
}
