using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The game setup and the party games of AppleJack, Fluttershy, PinkiePie and PrincessCelestia.</summary>
    static IEnumerable<EngineHost.Scene> GameScenes()
    {
        return new List<EngineHost.Scene>
        {
            new EngineHost.Scene("AppleJack-Game", () => GamesScreen<AppleJack_GameUIManager>(ui =>
            {
                // Apples are copies of a prefab (a scene object would be found by name before them).
                ui.Apple = Prefab("Apple");
                // Each seat's basket is the drop point of its bucket.
                ui.DropPoints = GamesFour(ui.gameObject, "Bucket", Vector2.zero, typeof(AppleJack_Bucket))
                    .Select(b => EngineHost.SceneChild(b, "DropPoint").transform).ToArray();
            })),
            new EngineHost.Scene("Fluttershy-Game", () => GamesScreen<Fluttershy_GameUIManager>(ui =>
            {
                // Each seat's bucket in its corner of the view; the food sits in it until thrown.
                ui.Buckets = GamesFour(ui.gameObject, "Bucket", new Vector2(700f, 500f), typeof(Fluttershy_Bucket))
                    .Select(b => b.GetComponent<Fluttershy_Bucket>()).ToArray();
                for (int i = 0; i < 4; i++)
                {
                    ui.Buckets[i].Slot = i;
                }
                // A bunny eats the thrown food its trigger meets.
                ui.BunnyPrefab = GamesBody(Prefab("Bunny", typeof(Fluttershy_Bunny)), 150f);
                ui.FoodPrefab = GamesBody(Prefab("Food", typeof(Fluttershy_Food), typeof(tk2dUIItem)), 60f);
            })),
            new EngineHost.Scene("PinkiePie-Game", () => GamesScreen<PinkiePie_GameUIManager>(ui =>
            {
                ui.Wheels = Children(ui.gameObject, "Wheel", 4);
                ui.Bags = Children(ui.gameObject, "Bag", 4);
                ui.DropPoints = Children(ui.gameObject, "DropPoint", 4);
                ui.Pinatas = GamesFour(ui.gameObject, "Pinata", Vector2.zero, typeof(Pinata)).Select(p => p.GetComponent<Pinata>()).ToArray();
                for (int i = 0; i < 4; i++)
                {
                    ui.Pinatas[i].Slot = i;
                }
            })),
            new EngineHost.Scene("PrincessCelestia-Game", () => GamesScreen<PrincessCelestia_GameUIManager>(ui =>
            {
                // A glow wanders only where it stays 600 units clear of every seat's meter, so the meters sit in
                // the corners and the glows start between them.
                ui.Glass = GamesFour(ui.gameObject, "Glass", new Vector2(850f, 600f)).Select(g => g.transform).ToArray();
                ui.Glows = GamesFour(ui.gameObject, "Glow", new Vector2(300f, 250f), typeof(PrincessCelestia_Glow)).Select(g => g.transform).ToArray();
                ui.Gems = GamesFour(ui.gameObject, "Gem", Vector2.zero, typeof(PickupItem), typeof(tk2dUIItem)).Select(g => g.transform).ToArray();
            })),
        };
    }

    /// <summary>A game's screen (root named after its class) with the pull-out menu and its camera: positions and
    /// touches are seen through it. Then the setup roots every game scene holds.</summary>
    internal static T GamesScreen<T>(Action<T> setup) where T : GameUIManager
    {
        T game = PartyScreen<T>(typeof(T).Name, ui =>
        {
            GameObject camera = EngineHost.SceneChild(ui.gameObject, "tk2dCamera", typeof(Camera), typeof(tk2dCamera));
            EngineHost.SceneChild(camera, "Anchor (MiddleCenter)");
            ui.cam = camera.GetComponent<Camera>();
            // The copies take their prefabs' names; the ending's text is found by its name.
            ui.CountdownPrefab = Prefab("Countdown", typeof(tk2dTextMesh));
            ui.EndingTextPrefab = Prefab("EndingText", typeof(tk2dTextMesh));
            setup(ui);
        });
        GamesSetupRoot(game.cam);
        return game;
    }

    /// <summary>The roots every game scene holds besides its game: the setup (four seats, one icon a player, the Play
    /// button, seen through the game's camera), the tutorial overlay and the touch manager. Returns the setup's root.</summary>
    internal static GameObject GamesSetupRoot(Camera cam)
    {
        GameObject go = EngineHost.SceneObject("GameSetupUIManager", typeof(GameSetupUIManager));
        GameSetupUIManager setup = go.GetComponent<GameSetupUIManager>();
        setup.cam = cam;
        // An icon dropped within 300 units of a seat takes it, so the seats are in the corners, the icons in a row
        // between them; the tutorial points at the icons by name. A tap on a seat looks for the icons seated on it by
        // name, so a seat holds only its badge and mark besides them.
        setup.Corners = GamesFour(go, "Corner", new Vector2(800f, 550f), typeof(CutieCorner), typeof(tk2dUIItem), typeof(Collider)).Select(c =>
        {
            CutieCorner corner = EngineHost.NotPlaceholder(c).GetComponent<CutieCorner>();
            corner.Pony = "";
            corner.sprite = EngineHost.SceneChild(c, "sprite", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
            corner.item = EngineHost.SceneChild(c, "item", typeof(tk2dSpriteFromTexture)).GetComponent<tk2dSpriteFromTexture>();
            return corner;
        }).ToArray();
        setup.Items = Enumerable.Range(1, 4).Select(i =>
        {
            GameObject icon = EngineHost.SceneChild(go, "Pony" + i, typeof(SetupIcon), typeof(tk2dUIItem));
            icon.transform.localPosition = new Vector3(300f * i - 750f, 0f, 0f);
            return icon.GetComponent<tk2dUIItem>();
        }).ToArray();
        // Play shows once a seat is taken.
        setup.PlayButton = EngineHost.SceneChild(go, "PlayButton", typeof(tk2dUIItem)).GetComponent<tk2dUIItem>();
        setup.PlayButton.gameObject.SetActive(false);
        EngineHost.Activate(go);
        Root("TutorialUIManager", typeof(TutorialUIManager));
        Root("tk2dUIManager", typeof(tk2dUIManager));
        return go;
    }

    /// <summary>Four seat pieces "Prefix1".."Prefix4" for seats 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right,
    /// at the given distance from the centre.</summary>
    static GameObject[] GamesFour(GameObject parent, string prefix, Vector2 at, params Type[] components)
    {
        return Enumerable.Range(0, 4).Select(i =>
        {
            GameObject go = EngineHost.SceneChild(parent, prefix + (i + 1), components);
            go.transform.localPosition = Seat(i, at.x, at.y);
            return go;
        }).ToArray();
    }

    /// <summary>A body that floats (no gravity) with a square trigger of the given side.</summary>
    static GameObject GamesBody(GameObject go, float side)
    {
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        Collider2D trigger = go.AddComponent<Collider2D>();
        trigger.isTrigger = true;
        trigger.size = new Vector2(side, side);
        return go;
    }
}
