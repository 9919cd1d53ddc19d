using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The collection ("Goodies") and "Credits".</summary>
    static IEnumerable<EngineHost.Scene> CollectionScenes()
    {
        return new List<EngineHost.Scene>
        {
            new EngineHost.Scene("Goodies", () => Screen<GoodiesUIManager>("GoodiesUIManager", ui =>
            {
                // The icon row is one sideways scroll area: the code places the icons under its "Container", measures
                // them and scrolls to the page shown.
                ui.IconScroll = EngineHost.SceneChild(ui.gameObject, "IconScroll", typeof(tk2dUIScrollableArea)).GetComponent<tk2dUIScrollableArea>();
                ui.IconScroll.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
                ui.IconScroll.contentContainer = EngineHost.SceneChild(ui.IconScroll.gameObject, "Container");
                ui.Icons = ui.IconScroll.transform;
                ui.Icon = BarePrefab("Icon", typeof(tk2dSpriteFromTexture), typeof(tk2dSprite), typeof(Renderer), typeof(tk2dUIItem));
                // A row of the trunk: the code tells favours from food and drinks by a FavorItem on "Item", so the row
                // holds just its parts (a favour's "Item" is replaced by the favour itself).
                GameObject row = BarePrefab("TrunkItem");
                BarePart(row, "Item", typeof(tk2dSpriteFromTexture), typeof(tk2dSprite), typeof(Renderer));
                GameObject box = BarePart(row, "Mystery", typeof(tk2dSprite), typeof(tk2dUIItem), typeof(TrunkItem));
                BarePart(box, "Icon", typeof(tk2dSprite));
                BarePart(box, "Sparkle", typeof(tk2dSprite), typeof(LandingSparkle));
                GameObject bg = BarePart(row, "BG", typeof(tk2dSprite));
                GameObject counter = BarePart(bg, "Counter", typeof(Renderer));
                BarePart(counter, "Text", typeof(tk2dTextMesh));
                BarePart(counter, "Star", typeof(tk2dSprite));
                // Only a special item's row shows the frill.
                BarePart(bg, "Frill", typeof(tk2dSprite), typeof(Renderer)).SetActive(false);
                ui.TrunkItem = row;
                ui.gems = Enumerable.Range(1, 6).Select(i => EngineHost.SceneChild(ui.gameObject, "Gem" + i, typeof(tk2dUIItem)).GetComponent<tk2dUIItem>()).ToArray();
            }, "HomeButton", "ScanButton", "LeftTabButton", "RightTabButton")),
            new EngineHost.Scene("Credits", () => Screen<CreditsUIManager>("CreditsUIManager", ui =>
            {
                // Each tab's title is a button named "Header" (the handler finds it in Tabs); Contents match Tabs by
                // index, the links' page at 1, which the first page's "LinkTab" button opens.
                ui.scroller = EngineHost.SceneChild(ui.gameObject, "Scroller", typeof(tk2dUIScrollableArea)).GetComponent<tk2dUIScrollableArea>();
                ui.Tabs = Children(ui.gameObject, "Tab", 3).Select(t => EngineHost.SceneChild(t.gameObject, "Header", typeof(tk2dUIItem), typeof(tk2dTextMesh)).transform).ToArray();
                ui.Contents = Children(ui.scroller.gameObject, "Content", 3).Select(t => t.gameObject).ToArray();
                GameObject linkTab = EngineHost.SceneChild(ui.Contents[0], "LinkTab", typeof(tk2dUIItem));
                ui.items = ui.items.Concat(ui.Tabs.Select(t => t.GetComponent<tk2dUIItem>())).Append(linkTab.GetComponent<tk2dUIItem>()).ToArray();
                // One link opens in the in-app web view, the other in the browser.
                foreach ((string name, string url, bool webView) in new[] { ("PrivacyLink", "https://www.example.com/privacy", true), ("TermsLink", "https://www.example.com/terms", false) })
                {
                    LinkText link = EngineHost.SceneChild(ui.Contents[1], name, typeof(tk2dUIItem), typeof(LinkText)).GetComponent<LinkText>();
                    link.link = url;
                    link.webView = webView;
                }
            }, "HomeButton")),
        };
    }

    /// <summary>The animator's example screen ("FateExample"). Its Prev and Next load the scenes beside it in the list, so it
    /// stands between "Start" and "Init", which each run on their own.</summary>
    static EngineHost.Scene FateExampleScene()
    {
        return new EngineHost.Scene("FateExample", () =>
            {
                // The example's animators (the scene holds them in no particular order; on screen "Bird" is left,
                // "Star" in the middle, "Flag" right), each playing a small animation file of its own.
                string[] files =
                {
                    "{ \"sequences\": [ { \"name\": \"Spin\", \"duration\": 2, \"loop\": \"Loop\" },"
                        + " { \"name\": \"Pop\", \"duration\": 0.25, \"triggers\": [ { \"name\": \"Burst\", \"time\": 0.1 } ] } ] }",
                    "{ \"sequences\": [ { \"name\": \"Wave\", \"duration\": 1.5, \"loop\": \"Loop\" } ] }",
                    "{ \"default\": \"Idle\", \"sequences\": [ { \"name\": \"Jump\", \"duration\": 0.5 },"
                        + " { \"name\": \"Idle\", \"duration\": 1, \"loop\": \"Loop\", \"triggers\": [ { \"name\": \"Blink\", \"time\": 0.5 } ] } ] }",
                };
                string[] names = { "Star", "Flag", "Bird" };
                float[] xs = { 0f, 300f, -300f };
                for (int i = 0; i < names.Length; i++)
                {
                    GameObject go = EngineHost.SceneObject(names[i], typeof(FateAnimator));
                    go.transform.position = new Vector3(xs[i], 0f, 0f);
                    FateAnimator anim = go.GetComponent<FateAnimator>();
                    anim.jsonText = new TextAsset { name = names[i], text = files[i] };
                    EngineHost.Activate(go);
                    // Each plays its default sequence from the start, as the scene set them to.
                    anim.Play();
                }
                Root("FateExampleGUI", typeof(FateExampleGUI));
            });
    }
}
