using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Scanning codes: hosting or joining a party ("Scan") and unlocking a pony outside one ("PonyZappar").</summary>
    static IEnumerable<EngineHost.Scene> ScanScenes()
    {
        return new List<EngineHost.Scene>
        {
            new EngineHost.Scene("Scan", () => Screen<ScanUIManager>("ScanUIManager", ui =>
            {
                ui.HomeButton = ui.items[0];
                ui.ScanButton = ui.items[1];
                ui.GuestButtons = ui.items.Skip(2).Take(3).ToArray();
                ui.PlayButton = ui.items[5].gameObject;
                // The host's seat and three guests'; a roulette beside each guest's button.
                ui.Ponies = Children(ui.gameObject, "Pony", 4);
                ui.guestRoulettes = Enumerable.Range(1, 3).Select(i =>
                    EngineHost.SceneChild(ui.gameObject, "Roulette-Guest" + i, typeof(Roulette)).GetComponent<Roulette>()).ToArray();
                ui.zapparPrefab = ScanZapparPrefab();
                // The guests' buttons and roulettes come up one at a time, once the host is in.
                foreach (Component c in ui.GuestButtons.Concat<Component>(ui.guestRoulettes))
                {
                    c.gameObject.SetActive(false);
                }
            }, "HomeButton", "ScanButton", "ScanButton-Guest1", "ScanButton-Guest2", "ScanButton-Guest3", "PlayButton")),
            new EngineHost.Scene("PonyZappar", () => Screen<ZapparUIManager>("ZapparUIManager", ui => ui.zapparPrefab = ScanZapparPrefab())),
        };
    }

    /// <summary>The scanner prefab: its close and help buttons; the heart, four levels below the root (the reveal lifts
    /// the cutie mark that far up), pointing back at its scanner; the rainbows, whose cloud paths have a point each.</summary>
    static ZapparHandler ScanZapparPrefab()
    {
        ZapparHandler handler = (ZapparHandler)EngineHost.BlankAsset(typeof(ZapparHandler), "ZapparHandler");
        GameObject root = handler.gameObject;
        handler.Btns = new[] { "CloseButton", "QuestionButton" }
            .Select(b => EngineHost.SceneChild(root, b, typeof(tk2dUIItem)).GetComponent<tk2dUIItem>()).ToArray();
        GameObject parent = root;
        foreach (string level in new[] { "Scanner", "Anchor", "Heart" })
        {
            parent = EngineHost.SceneChild(parent, level);
        }
        handler.heartScan = EngineHost.SceneChild(parent, "HeartScan", typeof(HeartScan)).GetComponent<HeartScan>();
        handler.heartScan.zappar = handler;
        Rainbows rainbows = EngineHost.SceneChild(root, "Rainbows", typeof(Rainbows)).GetComponent<Rainbows>();
        handler.heartScan.rainbows = rainbows;
        CloudPath Path(string name)
        {
            CloudPath path = EngineHost.SceneChild(rainbows.gameObject, name, typeof(CloudPath)).GetComponent<CloudPath>();
            path.pathPoints = new[] { EngineHost.SceneChild(path.gameObject, "Point", typeof(tk2dSprite)).GetComponent<tk2dSprite>() };
            return path;
        }
        rainbows.curvedCloudPath = Path("CurvedCloudPath");
        rainbows.diagonalCloudPath = Path("DiagonalCloudPath");
        rainbows.lastCloudPaths = new[] { Path("LastCloudPath") };
        return handler;
    }
}
