using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The other party games: RainbowDash, Rarity, TwilightSparkle, Generic and the Season 3 generic games.</summary>
    static IEnumerable<EngineHost.Scene> MoreGameScenes()
    {
        return new List<EngineHost.Scene>
        {
            new EngineHost.Scene("RainbowDash-Game", () => GamesScreen<RainbowDash_GameUIManager>(ui =>
            {
                // The cloud floats (no gravity) and shows once play starts; touches anywhere push it.
                GameObject cloud = EngineHost.SceneChild(ui.gameObject, "Cloud", typeof(Rigidbody2D), typeof(Collider2D), typeof(tk2dSpriteAnimator));
                cloud.GetComponent<Rigidbody2D>().gravityScale = 0f;
                cloud.GetComponent<Collider2D>().size = new Vector2(250f, 170f);
                cloud.SetActive(false);
                ui.Cloud = cloud.transform;
                ui.PhysicsObjects = new[] { cloud.GetComponent<Rigidbody2D>() };
                ui.Strike = EngineHost.SceneChild(ui.gameObject, "Strike").transform;
                ui.Strike.gameObject.SetActive(false);
                ui.Touches = EngineHost.SceneChild(ui.gameObject, "Touches", typeof(tk2dUIItem)).GetComponent<tk2dUIItem>();
                // Each seat's corner holds a trigger box with its three balloons.
                ui.Hitboxes = GamesFour(ui.gameObject, "Hitbox", new Vector2(750f, 550f), typeof(RainbowDash_Hitbox), typeof(Collider2D)).Select((box, i) =>
                {
                    box.GetComponent<Collider2D>().isTrigger = true;
                    box.GetComponent<Collider2D>().size = new Vector2(400f, 300f);
                    for (int b = 1; b <= 3; b++)
                    {
                        EngineHost.SceneChild(box, "Balloon" + b, typeof(RainbowDash_Balloon));
                    }
                    box.GetComponent<RainbowDash_Hitbox>().Slot = i;
                    return box.GetComponent<RainbowDash_Hitbox>();
                }).ToArray();
            })),
            new EngineHost.Scene("Rarity-Game", () => GamesScreen<Rarity_GameUIManager>(ui =>
            {
                // One needle and one spool a seat, along the bottom.
                ui.Needles = Enumerable.Range(0, 4).Select(i =>
                {
                    GameObject needle = EngineHost.SceneChild(ui.gameObject, "Needle" + (i + 1), typeof(Rarity_Needle), typeof(tk2dUIItem));
                    needle.transform.position = new Vector3(-600f + 400f * i, -600f, 0f);
                    needle.GetComponent<Rarity_Needle>().Slot = i;
                    return needle.transform;
                }).ToArray();
                ui.Spools = Enumerable.Range(1, 4).Select(i => EngineHost.SceneChild(ui.gameObject, "Spool" + i, typeof(Rarity_Spool)).GetComponent<Rarity_Spool>()).ToArray();
                // The designs: four groups "1".."4" of stitch paths, a group a needle. One group is twice as long as the
                // others, so its needle takes twice as long a stitch.
                foreach (string name in new[] { "DesignA", "DesignB", "DesignC", "DesignD", "DesignE" })
                {
                    GameObject design = (GameObject)EngineHost.BlankAsset(typeof(GameObject), name);
                    for (int group = 1; group <= 4; group++)
                    {
                        GameObject path = EngineHost.SceneChild(EngineHost.SceneChild(design, group.ToString()), "Path", typeof(Rarity_StitchesPath));
                        path.GetComponent<Rarity_StitchesPath>().objects = Enumerable.Range(0, group == 1 ? 12 : 6).Select(i =>
                        {
                            GameObject stitch = EngineHost.SceneChild(path, "Stitch" + (i + 1), typeof(RageSpline), typeof(Renderer));
                            stitch.transform.localPosition = new Vector3(-500f + 200f * group, 300f - 50f * i, 0f);
                            return stitch;
                        }).ToArray();
                        path.GetComponent<Rarity_StitchesPath>().UpdatePositions();
                    }
                    Resources.Prefabs["Images/Game/" + name] = design;
                }
                // The ending's tally columns, Tally0..Tally3, fill each seat's spool as its bar rises.
                ui.Ending = EngineHost.SceneChild(ui.gameObject, "Ending").transform;
                GameObject tally = EngineHost.SceneChild(ui.Ending.gameObject, "Tally");
                for (int i = 0; i < 4; i++)
                {
                    EngineHost.SceneChild(tally, "Tally" + i, typeof(Rarity_EndSpool), typeof(Rarity_Spool));
                }
                // The finished pattern shows once, when the last needle finishes.
                ui.DesignCompletePattern = EngineHost.SceneChild(ui.gameObject, "DesignCompletePattern").transform;
                ui.DesignCompletePattern.gameObject.SetActive(false);
            })),
            new EngineHost.Scene("TwilightSparkle-Game", () => GamesScreen<TwilightSparkle_GameUIManager>(ui =>
            {
                // Twenty books, five a player, in a grid; a key drops in a book's keyhole at its middle.
                ui.Books = EngineHost.SceneChild(ui.gameObject, "Books").transform;
                for (int i = 0; i < 20; i++)
                {
                    GameObject book = EngineHost.SceneChild(ui.Books.gameObject, "Book" + (i + 1), typeof(Twilight_Book), typeof(tk2dSprite));
                    book.transform.position = new Vector3(-600f + 300f * (i % 5), 300f - 200f * (i / 5), 0f);
                    EngineHost.SceneChild(book, "Keyhole");
                }
                ui.Keys = GamesFour(ui.gameObject, "Key", new Vector2(850f, 650f), typeof(Twilight_Key), typeof(tk2dUIItem), typeof(PickupItem)).Select((key, i) =>
                {
                    key.GetComponent<Twilight_Key>().Slot = i;
                    return key.transform;
                }).ToArray();
                // Each shelf has five places; a gathered book takes the cover after the dash of its place's sprite.
                ui.Shelves = Children(ui.gameObject, "Shelf", 4).Select(shelf =>
                {
                    for (int j = 1; j <= 5; j++)
                    {
                        EngineHost.SceneChild(shelf.gameObject, "Book" + j, typeof(tk2dSprite)).GetComponent<tk2dSprite>().SetSprite("ShelfBook1-" + j);
                    }
                    // The winner's shelf glows.
                    EngineHost.SceneChild(shelf.gameObject, "Glow").SetActive(false);
                    return shelf;
                }).ToArray();
            })),
            new EngineHost.Scene("Generic-Game", () => GamesScreen<Generic_GameUIManager>(ui =>
            {
                // Each seat's console holds the three gems, named by colour, showing "Gem-<colour>".
                ui.Consoles = GamesFour(ui.gameObject, "Console", Vector2.zero, typeof(Generic_Console)).Select((console, i) =>
                {
                    console.GetComponent<Generic_Console>().Slot = i;
                    foreach (string colour in new[] { "Red", "Blue", "Yellow" })
                    {
                        GameObject gem = EngineHost.SceneChild(console, colour, typeof(tk2dUIItem), typeof(tk2dSprite));
                        gem.GetComponent<tk2dSprite>().SetSprite("Gem-" + colour);
                    }
                    return console.transform;
                }).ToArray();
            })),
            new EngineHost.Scene("Generic-Game_Season3", () => GamesScreen<Generic_GameUIManager_Season3>(ui =>
            {
                // Each seat's instrument has a key of each colour, named "instrument-<colour>".
                ui.Instruments = GamesFour(ui.gameObject, "Instrument", Vector2.zero, typeof(Generic_Instruments)).Select((instrument, i) =>
                {
                    instrument.GetComponent<Generic_Instruments>().Slot = i;
                    foreach (string colour in new[] { "yellow", "pink", "blue" })
                    {
                        GameObject key = EngineHost.SceneChild(instrument, "instrument-" + colour, typeof(tk2dUIItem), typeof(tk2dSprite), typeof(Generic_Instrument));
                        key.GetComponent<Generic_Instrument>().type = colour;
                    }
                    return instrument.transform;
                }).ToArray();
                // Two timer bars with the same six notes along them; the bar named "TimerBar" bursts the pulse.
                ui.TimerBars = new[] { "TimerBar", "TimerBar2" }.Select(n => EngineHost.SceneChild(ui.gameObject, n)).ToArray();
                Generic_Note[][] tracks = ui.TimerBars.Select(bar => Enumerable.Range(0, 6).Select(i =>
                {
                    GameObject note = EngineHost.SceneChild(bar, "Note", typeof(Generic_Note), typeof(tk2dSprite));
                    note.transform.localPosition = new Vector3(-250f + 100f * i, 0f, 0f);
                    return note.GetComponent<Generic_Note>();
                }).ToArray()).ToArray();
                ui.NoteTrack1 = tracks[0];
                ui.NoteTrack2 = tracks[1];
            })),
            new EngineHost.Scene("Generic-Game2_Season3", () => GamesScreen<Generic_Game2UIManager_Season3>(ui =>
            {
                // Each seat's icing tube waits at its corner; points fly from there.
                ui.Tubes = GamesFour(ui.gameObject, "Tube", new Vector2(750f, 550f), typeof(Generic_Tube), typeof(tk2dUIItem), typeof(PickupItem)).Select((tube, i) =>
                {
                    tube.GetComponent<Generic_Tube>().Slot = i;
                    return tube.transform;
                }).ToArray();
                ui.HomePositions = GamesFour(ui.gameObject, "Home", new Vector2(750f, 550f)).Select(h => h.transform).ToArray();
                // Treats come in at the right edge and go at the left; each has iced parts with the spots a tube reaches.
                ui.FoodContainer = EngineHost.SceneChild(ui.gameObject, "FoodContainer").transform;
                ui.FoodContainer.position = new Vector3(900f, 0f, 0f);
                ui.FoodDisposer = EngineHost.SceneChild(ui.gameObject, "FoodDisposer").transform;
                ui.FoodDisposer.position = new Vector3(-900f, 0f, 0f);
                ui.FoodPrefabs = new[] { "Food-Waffle", "Food-Cookie" }.Select(n =>
                {
                    Generic_Food food = (Generic_Food)EngineHost.BlankAsset(typeof(Generic_Food), n);
                    food.Radius = 100f;
                    foreach (string part in new[] { "Top", "Bottom" })
                    {
                        GameObject fills = EngineHost.SceneChild(food.gameObject, part, typeof(tk2dSprite));
                        fills.transform.localPosition = new Vector3(0f, part == "Top" ? 60f : -60f, 0f);
                        EngineHost.SceneChild(fills, "Fill");
                    }
                    return food.gameObject;
                }).ToArray();
            })),
        };
    }
}
