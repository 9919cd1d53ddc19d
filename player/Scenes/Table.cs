using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The party's table scenes, each pony and season.</summary>
    static IEnumerable<EngineHost.Scene> TableScenes()
    {
        return new List<EngineHost.Scene>
        {
            TableScene<AppleJack_TableUIManager, AppleJack_Centerpiece>("AppleJack-Table", piece =>
            {
                // Dots drift over the lights, each lighting one that is free.
                TableChildren<tk2dSprite>(piece.gameObject, "Light", 8);
                piece.Dot = Prefab("Dot", typeof(tk2dSprite));
            }),
            TableScene<AppleJack_TableUIManager_Season2, AppleJack_Centerpiece_Season2>("AppleJack-Table_Season2", piece =>
            {
                // The mice, whose names pick their sounds, wait hidden in the hay.
                piece.Mice = new[] { "LidMouse", "PumpkinMouse1", "PumpkinMouse2" }.Select(m => Child<FateAnimator>(piece.gameObject, m)).ToArray();
                foreach (FateAnimator mouse in piece.Mice)
                {
                    mouse.SetSequence("HayOnly");
                }
            }),
            TableScene<Fluttershy_TableUIManager, Fluttershy_Centerpiece>("Fluttershy-Table", piece =>
                piece.Butterfly = Prefab("Butterfly")),
            TableScene<Fluttershy_TableUIManager_Season2, Fluttershy_Centerpiece_Season2>("Fluttershy-Table_Season2", piece =>
                piece.Bee = Prefab("Bee")),
            TableScene<PinkiePie_TableUIManager, PinkiePie_Centerpiece>("PinkiePie-Table", piece =>
            {
                // A light (mask) over each bubble point, matched by index.
                piece.Bubble = Prefab("Bubble");
                piece.BubblePoints = Children(piece.gameObject, "BubblePoint", 3);
                piece.Masks = Children(piece.gameObject, "Mask", 3).Select(m => m.gameObject).ToArray();
            }),
            TableScene<PinkiePie_TableUIManager_Season2, PinkiePie_Centerpiece_Season2>("PinkiePie-Table_Season2", piece =>
            {
                // The piñata hangs from its rope and takes hits where the finger lands, through the table's camera.
                piece.PinataClick = Child<tk2dUIItem>(piece.gameObject, "PinataClick");
                piece.Pinata = Child<Rigidbody2D>(piece.gameObject, "Pinata");
                piece.Pinata.gravityScale = 0f;
                piece.cam = piece.transform.parent.Find("tk2dCamera").GetComponent<Camera>();
            }),
            TableScene<RainbowDash_TableUIManager, RainbowDash_Centerpiece>("RainbowDash-Table", piece =>
                piece.Ripple = Prefab("Ripple", typeof(tk2dSpriteAnimator))),
            TableScene<RainbowDash_TableUIManager_Season2, RainbowDash_Centerpiece_Season2>("RainbowDash-Table_Season2", piece =>
            {
                // A trumpet and a cloud at each puff point, in turn.
                piece.PuffPoints = Children(piece.gameObject, "PuffPoint", 3);
                piece.Trumpets = TableChildren<FateAnimator>(piece.gameObject, "Trumpet", 3);
                piece.Clouds = TableChildren<FateAnimator>(piece.gameObject, "Cloud", 3);
            }),
            TableScene<Rarity_TableUIManager, Rarity_Centerpiece>("Rarity-Table", piece =>
            {
                // The sculpture's pieces lie out from its middle, the way they fly off.
                piece.Ice = TableChildren<tk2dSprite>(piece.gameObject, "Ice", 3).Select((ice, i) => TableAround(ice.transform, i, 3, 100f)).ToArray();
                piece.FinalIce = TableChildren<tk2dSprite>(piece.gameObject, "FinalIce", 2).Select((ice, i) => TableAround(ice.transform, i, 2, 50f)).ToArray();
            }),
            TableScene<Rarity_TableUIManager_Season2, Rarity_Centerpiece_Season2>("Rarity-Table_Season2", piece =>
                piece.Flames = TableChildren<FateAnimator>(piece.gameObject, "Flame", 3)),
            TableScene<TwilightSparkle_TableUIManager, TwilightSparkle_Centerpiece>("TwilightSparkle-Table", piece =>
            {
                piece.rays = TableChildren<tk2dSlicedSprite>(piece.gameObject, "Ray", 3);
                piece.sparkle = Prefab("Sparkle");
            }),
            TableScene<TwilightSparkle_TableUIManager_Season2, TwilightSparkle_Centerpiece_Season2>("TwilightSparkle-Table_Season2", piece =>
                piece.Crystals = TableChildren<FateAnimator>(piece.gameObject, "Crystal", 3)),
            // The princess's table has the plain manager and centerpiece.
            TableScene<TableUIManager, Centerpiece>("PrincessCelestia-Table", piece => { }),
            // The minor ponies' tables: the host's art is loaded by name; the gifts and cups are the table's own.
            TableScene<Generic_TableUIManager, Generic_Centerpiece>("Generic-Table", piece =>
            {
                // Eight gems, "Gem1".."Gem8", each sounding its note while a finger is on it.
                piece.Gems = EngineHost.SceneChild(piece.gameObject, "Gems").transform;
                for (int i = 0; i < 8; i++)
                {
                    GameObject gem = EngineHost.SceneChild(piece.Gems.gameObject, "Gem" + (i + 1), typeof(tk2dUIItem), typeof(Collider), typeof(tk2dSprite));
                    gem.transform.localPosition = new Vector3(-350f + 100f * i, 0f, 0f);
                    gem.GetComponent<Collider>().size = new Vector3(80f, 80f, 1f);
                }
                Generic_TableUIManager ui = piece.transform.parent.GetComponent<Generic_TableUIManager>();
                ui.GenericGifts = ui.Gifts;
                ui.GenericCups = ui.Cups;
            }),
            TableScene<Generic_TableUIManager_Season2, Generic_Centerpiece_Season2>("Generic-Table_Season2", piece =>
            {
                // Each balloon pops its "Balloon" animation and comes back when all have popped.
                piece.Balloons = TableChildren<tk2dUIItem>(piece.gameObject, "Balloon", 4).Select(b =>
                {
                    b.gameObject.AddComponent<Collider>();
                    EngineHost.SceneChild(b.gameObject, "Balloon", typeof(FateAnimator));
                    return b;
                }).ToArray();
                Generic_TableUIManager_Season2 ui = piece.transform.parent.GetComponent<Generic_TableUIManager_Season2>();
                ui.GenericGifts = ui.Gifts;
                ui.GenericCups = ui.Cups;
            }),
        };
    }

    /// <summary>The food, drink and favour prefabs the table loads (art, not in the project), shaped as the code reads them
    /// and holding no more, since the code asks a part what it is by what it holds: each food or drink holds a food eaten
    /// bite by bite or a pitcher that pours into a cup, each favour animates when tapped (its status named after it).
    /// Built once a start.</summary>
    static void TableArt()
    {
        SimpleJSON.JSONNode manifest = SimpleJSON.JSON.Parse(((TextAsset)Resources.Load("Manifests/ItemManifest", typeof(TextAsset))).text);
        for (int set = 0; set < manifest.Count; set++)
        {
            foreach (string type in new[] { "Food", "Drinks", "Favors" })
            {
                foreach (SimpleJSON.JSONNode item in manifest[set][type].AsArray)
                {
                    string path = "Items/" + item.Value.Split('_')[0] + "/" + type + "/" + item.Value;
                    if (Resources.Prefabs.ContainsKey(path))
                    {
                        continue;
                    }
                    GameObject prefab;
                    if (type == "Favors")
                    {
                        prefab = BarePrefab(item.Value, typeof(tk2dUIItem), typeof(FateAnimator), typeof(FavorItem));
                        Enum.TryParse(item.Value.Replace('-', '_'), out prefab.GetComponent<FavorItem>().status);
                    }
                    else
                    {
                        prefab = BarePrefab(item.Value);
                        GameObject part = BarePart(prefab, type == "Food" ? "Food" : "Pitcher", typeof(FoodItem), typeof(tk2dUIItem), typeof(tk2dSprite), typeof(Collider));
                        part.GetComponent<FoodItem>().status = type == "Food" ? FoodItem.FoodStatus.EdibleDrag : FoodItem.FoodStatus.Pour;
                        if (type == "Drinks")
                        {
                            // The stream pours from the spout's snap point.
                            GameObject pour = BarePart(part, "Pour");
                            BarePart(pour, "Snap");
                            BarePart(pour, "Anim", typeof(tk2dSprite), typeof(tk2dSpriteAnimator));
                        }
                    }
                    Resources.Prefabs[path] = prefab;
                }
            }
        }
    }

    /// <summary>A table scene: the manager with the pull-out menu and its PlayButton, the camera the drags go through, the four
    /// seats' hot zones at the corners (named as the code reads them), the plates' pile below the middle, the dishes' place
    /// in the middle with the add button, a cup and a gift box a seat (hidden until the party is set), the centerpiece
    /// (shown when the party starts), and the prefabs the code copies.</summary>
    static EngineHost.Scene TableScene<T, C>(string scene, Action<C> centerpiece) where T : TableUIManager where C : Centerpiece
    {
        return new EngineHost.Scene(scene, () => PartyScreen<T>(typeof(T).Name, ui =>
        {
            GameObject go = ui.gameObject;
            GameObject camera = EngineHost.SceneChild(go, "tk2dCamera", typeof(Camera), typeof(tk2dCamera), typeof(tk2dUIManager));
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.tag = "MainCamera";
            ui.Hotzones = new[] { "PlateGuideUL", "PlateGuideUR", "PlateGuideLL", "PlateGuideLR" }.Select((name, i) =>
            {
                GameObject zone = EngineHost.SceneChild(go, name, typeof(tk2dSprite));
                zone.transform.position = Seat(i, 700f, 400f);
                return zone.transform;
            }).ToArray();
            ui.Plates = EngineHost.SceneChild(go, "Plates").transform;
            ui.Plates.position = new Vector3(0f, -650f, 0f);
            ui.Food = EngineHost.SceneChild(go, "Food").transform;
            ui.AddItem = Child<tk2dUIItem>(go, "AddItem");
            EngineHost.SceneChild(ui.AddItem.gameObject, "Icon", typeof(tk2dSprite));
            ui.Cups = EngineHost.SceneChild(go, "Cups").transform;
            ui.Gifts = EngineHost.SceneChild(go, "Gifts").transform;
            for (int i = 0; i < 4; i++)
            {
                GameObject cup = EngineHost.SceneChild(ui.Cups.gameObject, "Cup" + (i + 1), typeof(Cups), typeof(tk2dUIItem), typeof(tk2dSprite));
                cup.transform.position = Seat(i, 450f, 250f);
                cup.GetComponent<Cups>().slot = i;
                cup.SetActive(false);
                GameObject gift = EngineHost.SceneChild(ui.Gifts.gameObject, "Gift" + (i + 1), typeof(Gifts), typeof(tk2dUIItem), typeof(tk2dSprite));
                gift.transform.position = Seat(i, 850f, 650f);
                gift.GetComponent<Gifts>().Slot = i;
                gift.SetActive(false);
            }
            ui.Fade = Child<tk2dSlicedSprite>(go, "Fade");
            ui.Fade.gameObject.SetActive(false);
            ui.PartyStart = Child<tk2dSprite>(go, "PartyStart");
            ui.PartyStart.gameObject.SetActive(false);
            TableArt();
            C piece = Child<C>(go, "Centerpiece");
            piece.gameObject.AddComponent<tk2dUIItem>();
            piece.gameObject.SetActive(false);
            ui.Centerpiece = piece.gameObject;
            centerpiece(piece);

            // A dish: its shadow, and the refill button it shows once emptied.
            ui.FoodItem = Prefab("FoodItem", typeof(tk2dUIItem), typeof(tk2dSprite));
            EngineHost.SceneChild(ui.FoodItem, "Shadow", typeof(tk2dSprite));
            EngineHost.SceneChild(ui.FoodItem, "Icon", typeof(tk2dUIItem)).SetActive(false);
            ui.Plate = BarePrefab("Plate", typeof(tk2dSpriteFromTexture), typeof(tk2dUIItem), typeof(StoreValues));
            ui.FavorItem = Prefab("FavorItem");
            ui.PartyTextPrefab = Prefab("PartyText", typeof(tk2dTextMesh));
            ui.NewIcon = Prefab("New");
            ui.Stars = Prefab("Stars");
            ui.StarsSmall = Prefab("StarsSmall");
            ui.CrumbDust = Prefab("CrumbDust");
        }, "PlayButton"));
    }

    static Transform TableAround(Transform t, int i, int count, float radius)
    {
        t.localPosition = Quaternion.Euler(0f, 0f, 360f * i / count) * Vector3.up * radius;
        return t;
    }

    static T[] TableChildren<T>(GameObject parent, string prefix, int count) where T : Component
    {
        return Enumerable.Range(1, count).Select(i => Child<T>(parent, prefix + i)).ToArray();
    }
}
