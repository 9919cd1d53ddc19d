using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Party photos, the photobook ("Photo") and the full album ("PhotoOverlay").</summary>
    static IEnumerable<EngineHost.Scene> PhotoScenes()
    {
        return new List<EngineHost.Scene>
        {
            PhotoScene<AppleJack_PhotoUIManager>("AppleJack-Photo"),
            PhotoScene<AppleJack_PhotoUIManager_Season2>("AppleJack-Photo_Season2"),
            PhotoScene<Fluttershy_PhotoUIManager>("Fluttershy-Photo"),
            PhotoScene<Fluttershy_PhotoUIManager_Season2>("Fluttershy-Photo_Season2"),
            PhotoScene<PinkiePie_PhotoUIManager>("PinkiePie-Photo"),
            PhotoScene<PinkiePie_PhotoUIManager_Season2>("PinkiePie-Photo_Season2"),
            PhotoScene<RainbowDash_PhotoUIManager>("RainbowDash-Photo"),
            PhotoScene<RainbowDash_PhotoUIManager_Season2>("RainbowDash-Photo_Season2"),
            PhotoScene<Rarity_PhotoUIManager>("Rarity-Photo"),
            PhotoScene<Rarity_PhotoUIManager_Season2>("Rarity-Photo_Season2"),
            PhotoScene<TwilightSparkle_PhotoUIManager>("TwilightSparkle-Photo"),
            PhotoScene<TwilightSparkle_PhotoUIManager_Season2>("TwilightSparkle-Photo_Season2"),
            // Celestia's party has one photo scene, with no manager of its own.
            PhotoScene<PhotoUIManager>("PrincessCelestia-Photo"),
            PhotoScene<Generic_PhotoUIManager>("Generic-Photo"),
            PhotoScene<Generic_PhotoUIManager_Season2>("Generic-Photo_Season2"),
            new EngineHost.Scene("Photo", () => Screen<PhotobookUIManager>("PhotobookUIManager", ui =>
            {
                // The pages, the enlarged view and the dots are copied from prefabs; the tabs are the page-flip buttons.
                ui.PageLeft = (GameObject)EngineHost.BlankAsset(typeof(GameObject), "PageLeft");
                ui.PageRight = (GameObject)EngineHost.BlankAsset(typeof(GameObject), "PageRight");
                ui.FullFrame = (GameObject)EngineHost.BlankAsset(typeof(GameObject), "FullFrame");
                ui.Dot = (GameObject)EngineHost.BlankAsset(typeof(GameObject), "Dot");
                ui.RightTab = ui.items[2].transform;
                ui.LeftTab = ui.items[3].transform;
                // The book's pages and dots are what the code puts there.
                ui.PageContainer = BarePart(ui.gameObject, "PageContainer").transform;
                ui.DotContainer = BarePart(ui.gameObject, "DotContainer").transform;
            }, "HomeButton", "CameraButton", "RightTabButton", "LeftTabButton", "PromptCloseButton")),
            new EngineHost.Scene("PhotoOverlay", () =>
            {
                GameObject go = EngineHost.SceneObject("PhotobookOverlay", typeof(PhotobookOverlay));
                PhotobookOverlay album = go.GetComponent<PhotobookOverlay>();
                // Four frames, each with its photo and its own trash and export buttons, told apart by the frame's name.
                album.PictureContainer = EngineHost.SceneChild(go, "PictureContainer").transform;
                List<string> buttons = new List<string> { "CloseButton", "RightTabButton", "LeftTabButton" };
                List<tk2dUIItem> items = buttons.Select(b => EngineHost.SceneChild(go, b, typeof(tk2dUIItem)).GetComponent<tk2dUIItem>()).ToList();
                foreach (Transform frame in Children(album.PictureContainer.gameObject, "Frame", 4))
                {
                    items.Add(EngineHost.SceneChild(frame.gameObject, "TrashButton", typeof(tk2dUIItem)).GetComponent<tk2dUIItem>());
                    items.Add(EngineHost.SceneChild(frame.gameObject, "ExportButton", typeof(tk2dUIItem)).GetComponent<tk2dUIItem>());
                }
                album.items = items.ToArray();
                album.RightTab = items[1].transform;
                album.LeftTab = items[2].transform;
                album.Dot = (GameObject)EngineHost.BlankAsset(typeof(GameObject), "Dot");
                album.DotContainer = BarePart(go, "DotContainer").transform;
                EngineHost.Activate(go);
            }),
        };
    }

    /// <summary>A party's photo screen: its manager with the pull-out menu, the camera feed (the tracker's texture under the
    /// video that starts it) and the buttons its click handler names; the export button is the one shown with the preview.</summary>
    static EngineHost.Scene PhotoScene<T>(string scene) where T : PhotoUIManager
    {
        return new EngineHost.Scene(scene, () => PartyScreen<T>(typeof(T).Name, ui =>
        {
            // The engine wakes a scene's objects in no set order: here the tracker's texture wakes before the video
            // above it, which starts the tracker at once.
            GameObject texture = EngineHost.SceneObject("ZapparTexture", typeof(Zappar.ZapparTexture));
            EngineHost.Activate(texture);
            ZapparVideo video = EngineHost.SceneChild(ui.gameObject, "ZapparVideo", typeof(ZapparVideo)).GetComponent<ZapparVideo>();
            texture.transform.SetParent(video.transform, false);
            video.zappar = ui.zapparPhoto = texture.GetComponent<Zappar.ZapparTexture>();
            ui.FlipBtn = ui.items[0].gameObject;
            ui.Export = ui.items[2].transform;
        }, "FlipButton", "TakePictureButton", "ExportButton"));
    }
}
