using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The party's landing scenes, each pony and season.</summary>
    static IEnumerable<EngineHost.Scene> LandingScenes()
    {
        return new List<EngineHost.Scene>
        {
            LandingScene<AppleJack_LandingUIManager>("AppleJack-Landing", "AppleJack", party =>
            {
                // Three different apples fly per tap, and one of three ponies pops from the pile.
                AppleJack_Bobbing bobbing = Child<AppleJack_Bobbing>(party, "Bobbing");
                bobbing.Apples = Children(bobbing.gameObject, "Apple", 3);
                AppleJack_GiftPile pile = Child<AppleJack_GiftPile>(party, "GiftPile");
                pile.Ponies = Children(pile.gameObject, "Pony", 3);
                LandingProps(party, typeof(AppleJack_Lantern), typeof(AppleJack_MusicBox), typeof(AppleJack_BigMac), typeof(AppleJack_Scarepony), typeof(AppleJack_Fish));
            }),
            LandingScene<AppleJack_LandingUIManager_Season2>("AppleJack-Landing_Season2", "AppleJack", party =>
            {
                LandingProps(party, typeof(AppleJack_ClockTower), typeof(AppleJack_Horns), typeof(AppleJack_Strongheart), typeof(AppleJack_Troubleshoes),
                    typeof(AppleJack_Tumbleweed), typeof(AppleJack_Window), typeof(AppleJack_RopeLight));
                // The two dogs wait for each other.
                AppleJack_Winona first = Child<AppleJack_Winona>(party, "Winona1");
                AppleJack_Winona second = Child<AppleJack_Winona>(party, "Winona2");
                first.LinkedWinona = second;
                second.LinkedWinona = first;
            }),
            // Fluttershy's first party has no manager of its own.
            LandingScene<LandingUIManager>("Fluttershy-Landing", "Fluttershy", party =>
            {
                // Three animals (the holders the code names) pop from the holes, never the same one twice running.
                Fluttershy_TreeHole tree = Child<Fluttershy_TreeHole>(party, "TreeHole");
                tree.holes = Children(tree.gameObject, "Hole", 3).Select(h => h.gameObject.AddComponent<tk2dUIItem>()).ToArray();
                tree.animals = new[] { "Bear", "Ferret", "Angel" }.Select(a => Child<FateAnimator>(tree.gameObject, a)).ToArray();
                // The feeder's visitors go by the names its code plays them by, each with a slot for its sound.
                Fluttershy_Feeder feeder = Child<Fluttershy_Feeder>(party, "Feeder");
                feeder.fate = new[] { "GreenBird", "Squirrel", "TwoBirds" }.Select(a => Child<FateAnimator>(feeder.gameObject, a)).ToArray();
                feeder.sfx = new string[3];
            }),
            LandingScene<Fluttershy_LandingUIManager_Season2>("Fluttershy-Landing_Season2", "Fluttershy", party =>
            {
                LandingProps(party, typeof(Fluttershy_Hive), typeof(Fluttershy_Lamp), typeof(Fluttershy_SapBucket));
                // The tent matches its guests by these object names.
                Fluttershy_Tent tent = Child<Fluttershy_Tent>(party, "Tent");
                tent.Treehugger = Child<FateAnimator>(tent.gameObject, "TreeHugger");
                Fluttershy_Peek peek = Child<Fluttershy_Peek>(party, "Peek");
                peek.fate = Children(peek.gameObject, "Peeker", 3).Select(p => p.gameObject.AddComponent<FateAnimator>()).ToArray();
                peek.sfx = new string[3];
            }),
            LandingScene<PinkiePie_LandingUIManager>("PinkiePie-Landing", "PinkiePie", party =>
                LandingProps(party, typeof(PinkiePie_Cake), typeof(PinkiePie_Disco), typeof(PinkiePie_Light), typeof(PinkiePie_Cannon), typeof(PinkiePie_Instrument))),
            LandingScene<PinkiePie_LandingUIManager_Season2>("PinkiePie-Landing_Season2", "PinkiePie", party =>
                LandingProps(party, typeof(PinkiePie_Gummy), typeof(PinkiePie_SpiralCake), typeof(PinkiePie_UmbrellaTable), typeof(PinkiePie_Lamp))),
            LandingScene<RainbowDash_LandingUIManager>("RainbowDash-Landing", "RainbowDash", party =>
                LandingProps(party, typeof(RainbowDash_Cloud), typeof(RainbowDash_Spotlight), typeof(RainbowDash_Sparkler))),
            LandingScene<RainbowDash_LandingUIManager_Season2>("RainbowDash-Landing_Season2", "RainbowDash", party =>
            {
                LandingProps(party, typeof(RainbowDash_Speakers), typeof(RainbowDash_Stadium), typeof(RainbowDash_Strobe));
                // The wands go by their colours; the tank drifts between its resting places; fireworks rise from spawn points.
                RainbowDash_ZapWands wands = Child<RainbowDash_ZapWands>(party, "ZapWands");
                wands.items = new[] { "Green", "Yellow", "Blue" }.Select(w => Child<tk2dUIItem>(wands.gameObject, w)).ToArray();
                RainbowDash_Tank tank = Child<RainbowDash_Tank>(party, "Tank");
                tank.Positions = Children(tank.gameObject, "Position", 2);
                RainbowDash_Fireworks fireworks = Child<RainbowDash_Fireworks>(party, "Fireworks");
                fireworks.Spawns = Children(fireworks.gameObject, "Spawn", 2);
            }),
            LandingScene<Rarity_LandingUIManager>("Rarity-Landing", "Rarity", party =>
            {
                LandingProps(party, typeof(Rarity_Bats), typeof(Rarity_Moth));
                Rarity_Fountain fountain = Child<Rarity_Fountain>(party, "Fountain");
                fountain.type = "Center";
                fountain.sprays = Children(fountain.gameObject, "Spray", 3).Select(s => s.gameObject.AddComponent<FateAnimator>()).ToArray();
            }),
            LandingScene<Rarity_LandingUIManager_Season2>("Rarity-Landing_Season2", "Rarity", party =>
                LandingProps(party, typeof(Rarity_Pigeons), typeof(Rarity_StagePony), typeof(Rarity_Tile), typeof(Rarity_Mannequin), typeof(Rarity_Chimes), typeof(Rarity_Mouse))),
            LandingScene<TwilightSparkle_LandingUIManager>("TwilightSparkle-Landing", "TwilightSparkle", party =>
            {
                LandingProps(party, typeof(TwilightSparkle_CrystalBall));
                // These three play the sequences their code tells apart by name.
                Child<TwilightSparkle_Owl>(party, "Owl").animationName = "Tap";
                Child<TwilightSparkle_GlowBall>(party, "GlowBall").animationName = "BallBurst";
                Child<TwilightSparkle_BigBook>(party, "BigBook").animationName = "Turn";
                // The flames take the first colour at once and step through the list per tap.
                TwilightSparkle_Chandelier chandelier = Child<TwilightSparkle_Chandelier>(party, "Chandelier");
                chandelier.flames = Children(chandelier.gameObject, "Flame", 3).Select(f => f.gameObject.AddComponent<FateAnimator>()).ToArray();
                chandelier.flameColors = new[] { Color.yellow, Color.cyan, Color.white };
            }),
            LandingScene<TwilightSparkle_LandingUIManager_Season2>("TwilightSparkle-Landing_Season2", "TwilightSparkle", party =>
            {
                LandingProps(party, typeof(TwilightSparkle_Bookshelf), typeof(TwilightSparkle_RopeLight), typeof(TwilightSparkle_Ball));
                // The burst is told apart from the fireworks by its object name.
                TwilightSparkle_Aura aura = Child<TwilightSparkle_Aura>(party, "Aura");
                aura.FateAuraBurst = Child<FateAnimator>(aura.gameObject, "AuraBurst");
            }),
            LandingScene<LandingUIManager>("PrincessCelestia-Landing", "PrincessCelestia", party => { }),
            // The minor ponies' parties: the host's own pose is loaded from its folder.
            LandingScene<Generic_LandingUIManager>("Generic-Landing", null, party =>
            {
                LandingProps(party, typeof(Generic_Statue), typeof(Generic_Gem));
                Generic_BubbleWand wand = Child<Generic_BubbleWand>(party, "BubbleWand");
                wand.bubblePoints = Children(wand.gameObject, "Point", 2);
            }),
            LandingScene<Generic_LandingUIManager_Season2>("Generic-Landing_Season2", null, party =>
            {
                LandingProps(party, typeof(Generic_Blinds), typeof(Generic_Crystal));
                // The door's guests stay hidden until their turn.
                Generic_PartyDoor door = Child<Generic_PartyDoor>(party, "PartyDoor");
                FateAnimator Guest(string name)
                {
                    FateAnimator fate = Child<FateAnimator>(door.gameObject, name);
                    fate.visible = false;
                    return fate;
                }
                door.BonBon = Guest("BonBon");
                door.DragonEye = Guest("DragonEye");
                door.Spike = Guest("Spike");
                door.Zakora = Guest("Zakora");
                door.Flim = Guest("Flim");
                door.Flam = Guest("Flam");
                // Spray bubbles and floating balloons pop, and destroy the prefab's root they sit under.
                Child<Generic_Cake>(party, "Cake").BubblePrefab = LandingPrefab("Bubble", typeof(Generic_Bubble));
                Child<Generic_Balloons>(party, "Balloons").BalloonPrefab = LandingPrefab("Balloon", typeof(Generic_Balloon));
                // Scenery passes the train, coloured by its kind.
                Generic_LandingUIManager_Season2 ui = party.transform.parent.GetComponent<Generic_LandingUIManager_Season2>();
                ui.ParallaxPrefabs = new[] { "BigTree", "Bush", "Grass", "LongGrass", "SmallTree", "WideBush", "WideTree" }
                    .Select(kind => (GameObject)EngineHost.BlankAsset(typeof(GameObject), kind)).ToArray();
            }),
        };
    }

    /// <summary>A landing scene: its manager with the pull-out menu and under "Party" the host pony (unless it comes from the
    /// pony's folder), Spike, the gift box, a balloon, a sparkle and the given props.</summary>
    static EngineHost.Scene LandingScene<T>(string scene, string pony, Action<GameObject> props) where T : LandingUIManager
    {
        return new EngineHost.Scene(scene, () => PartyScreen<T>(typeof(T).Name, ui =>
        {
            ui.Party = EngineHost.SceneChild(ui.gameObject, "Party");
            if (pony != null)
            {
                LandingPony<PonyFateManager>(ui.Party, "Pony", pony);
            }
            LandingPony<SpikeFateManager>(ui.Party, "Spike", "Spike");
            LandingProps(ui.Party, typeof(LandingGiftBox), typeof(LandingSparkle), typeof(LandingBalloon));
            props(ui.Party);
        }));
    }

    /// <summary>A pony that plays its idles and, per tap, its custom animations; its animation file is named after it.</summary>
    static void LandingPony<T>(GameObject parent, string name, string animations) where T : PonyFateManager
    {
        T pony = Child<T>(parent, name);
        pony.CustomAnimations = 3;
        pony.GetComponent<FateAnimator>().jsonText = new TextAsset { name = animations };
    }

    /// <summary>Props named after their class, without the pony's prefix.</summary>
    static void LandingProps(GameObject party, params Type[] props)
    {
        foreach (Type prop in props)
        {
            EngineHost.SceneChild(party, prop.Name.Substring(prop.Name.IndexOf('_') + 1), prop);
        }
    }

    /// <summary>A prefab whose child of the given name holds the script.</summary>
    static GameObject LandingPrefab(string child, Type script)
    {
        GameObject prefab = (GameObject)EngineHost.BlankAsset(typeof(GameObject), child);
        EngineHost.SceneChild(prefab, child, script);
        return prefab;
    }
}
