using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The party's landing scenes (items, intro, props, the pony, the door, the gift box and balloons, the figures sent
/// on leaving), the animator's events as the props see them, and the pull-out menu.</summary>
public class LandingTests
{
    /// <summary>A party set up as the scan screen leaves a host's new one (three guests), then its landing, as the game loads it.</summary>
    static GameRun Party(string host, int season, string landing, bool tutorials = false)
    {
        GameRun run = new GameRun();
        run.ToHome();
        // The player has got past Home's first tutorial on the way to the scan screen.
        TutorialManager.instance.StopTutorial();
        SaveManager.DisableTutorials = !tutorials;
        MainController main = MainController.instance;
        main.scanMode = MainController.ScanMode.Host;
        main.CalendarSeason = season;
        main.CurrentPlayers = new List<string> { host, "Fluttershy", "Rarity", "Trixie" };
        main.PartyLocationsVisited = new List<string>();
        main.PartyLocationsVisited_Season2 = new List<string>();
        main.DidUnlockItems = main.DidUnlockItems_Season2 = false;
        SoundManager.LoadSFX("Common");
        SoundManager.LoadSFX(host);
        main.CurrentPlayers.ForEach(SoundManager.LoadVoiceOver);
        Go(run, landing, () => main.FadeOutToSceneParty(landing, 0f, true));
        return run;
    }

    /// <summary>Runs until the scene has been left and loaded again (or loaded), then two seconds more.</summary>
    static void Go(GameRun run, string scene, Action leave)
    {
        leave();
        Assert.True(run.RunUntil(() => !EngineHost.OpenScenes.Contains(scene), 10f));
        Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains(scene), 10f), scene + " loads");
        run.Do("wait 2");
    }

    static void Visit(GameRun run, string landing)
    {
        Go(run, landing, () => MainController.instance.FadeOutToSceneParty(landing));
    }

    /// <summary>Gives an animator the sequences of an animation file (the art's files are not in the project).</summary>
    static FateAnimator Animate(Component holder, string sequences)
    {
        FateAnimator fate = holder.GetComponent<FateAnimator>();
        fate.jsonText = new TextAsset { name = fate.jsonText.name, text = "{\"sequences\":[" + sequences.Replace('\'', '"') + "]}" };
        return fate;
    }

    /// <summary>The names of the sequences whose completion the animator reports from now on.</summary>
    static List<string> Completions(FateAnimator fate)
    {
        List<string> heard = new List<string>();
        fate.AnimationCompleted += (animator, sequence) => heard.Add(sequence.name);
        return heard;
    }

    static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    [Fact]
    public void LandingPicksTheSeasonsItemsOnceAndPlaysTheTutorialThenTheIntroLine()
    {
        using (GameRun run = Party("AppleJack", 1, "AppleJack-Landing", tutorials: true))
        {
            // The first visit teaches the menu's tab instead of the host's line.
            Assert.Contains("Calling Tutorial: spike_11", run.Output);
            Assert.False(MainController.instance.DidSeeIntro);
            List<string> food = SaveManager.FoodItems, drinks = SaveManager.DrinkItems, favors = SaveManager.FavorItems;
            Assert.Equal(new[] { 2, 2, 4 }, new[] { food.Distinct().Count(), drinks.Distinct().Count(), favors.Distinct().Count() });

            // Back at the landing the items stay and the host says her line, once only.
            Visit(run, "AppleJack-Landing");
            Assert.Equal("VoiceOver/AppleJack/applejack_01", SoundManager.currentVoiceOverPath);
            SoundManager.StopVoiceOver(false);
            Visit(run, "AppleJack-Landing");
            Assert.True(string.IsNullOrEmpty(SoundManager.currentVoiceOverPath));
            Assert.Same(food, SaveManager.FoodItems);

            // A season-2 party picks its own items and leaves season 1's.
            MainController.instance.CalendarSeason = 2;
            Visit(run, "AppleJack-Landing_Season2");
            Assert.Equal(new[] { 2, 2, 4 }, new[] { SaveManager.FoodItems_Season2.Count, SaveManager.DrinkItems_Season2.Count, SaveManager.FavorItems_Season2.Count });
            Assert.Same(favors, SaveManager.FavorItems);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void TappingAPropPlaysItUntilItsSequenceEndsCountsItAndLeavingSendsTheFigures()
    {
        using (GameRun run = Party("AppleJack", 1, "AppleJack-Landing"))
        {
            AppleJack_BigMac bigMac = Find<AppleJack_BigMac>();
            bigMac.animationName = "Wave";
            FateAnimator fate = Animate(bigMac, "{'name':'Wave','duration':1}");
            List<string> completed = Completions(fate);
            List<string> pony = Completions(PonyFateManager.instance.GetComponent<FateAnimator>());
            run.Do("tap BigMac", "wait 0.5");
            Assert.True(bigMac.Animating && fate.IsPlaying());
            Assert.Equal("Wave", fate.currentSequence.name);
            // The host joins in with her first custom animation.
            Assert.Contains("Custom1", pony);

            // The end of the sequence is reported once and frees the prop.
            run.Do("wait 3");
            Assert.False(bigMac.Animating);
            Assert.Equal(new[] { "Wave" }, completed);

            // Two of the eight props touched, three taps in all.
            run.Do("tap BigMac", "wait 2", "tap LandingGiftBox", "wait 2");
            Assert.Equal(2, bigMac.interactions);
            MainController.instance.FadeOutToScene("Home");
            run.Do("wait 5");
            Assert.Contains("analytics: Landing Interactions {Percentage of Unique Interactions=26-50%, Total Interactions=0-5 Interactions}", run.Output);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void TappingThePonyOrAPropPlaysThePonysNextCustomAnimation()
    {
        using (GameRun run = Party("AppleJack", 1, "AppleJack-Landing"))
        {
            FateAnimator pony = Animate(PonyFateManager.instance, "{'name':'Blink','duration':0.2},{'name':'Smile','duration':0.2}," +
                "{'name':'Custom1','duration':1},{'name':'Custom2','duration':1},{'name':'Custom3','duration':1}");
            // A tap during a custom animation is ignored.
            List<string> played = new List<string>();
            foreach (string tap in new[] { "Pony", "Pony", "BigMac", "Pony", "Pony" })
            {
                run.Do("tap " + tap, "wait 0.1");
                played.Add(pony.currentSequence.name);
                run.Do(played.Count > 1 ? "wait 1.2" : "wait 0");
            }
            Assert.Equal(new[] { "Custom1", "Custom1", "Custom2", "Custom3", "Custom1" }, played);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void PinkieHidesInTheCakeUntilATapPopsItAndHerLightTogglesFreely()
    {
        using (GameRun run = Party("PinkiePie", 1, "PinkiePie-Landing"))
        {
            FateAnimator pinkie = Animate(PonyFateManager.instance, "{'name':'Blink','duration':0.2},{'name':'Smile','duration':0.2}," +
                "{'name':'Custom1','duration':0.2},{'name':'Exit','duration':0.5},{'name':'Enter','duration':0.5}");
            PinkiePie_Cake cake = PinkiePie_Cake.instance;
            // The cake pops only while Pinkie hides in it: after some smiles she leaves, and a tap brings her back.
            run.Do("tap Cake", "wait 1");
            Assert.NotEqual("Pop", cake.cake.currentSequence.name);
            Assert.True(run.RunUntil(() => cake.containsPony, 120f), "Pinkie hides");
            Assert.Equal("Exit", pinkie.currentSequence.name);
            Assert.False(cake.sparklers.activeSelf);
            List<string> popped = Completions(cake.cake);
            run.Do("tap Cake", "wait 0.2");
            Assert.Equal(new[] { "Pop" }, popped.Take(1));
            Assert.False(cake.containsPony);
            Assert.Equal("Enter", pinkie.currentSequence.name);
            Assert.True(run.RunUntil(() => pinkie.currentSequence.name == "Blink" || pinkie.currentSequence.name == "Smile", 5f));

            // The light toggles and is free again at once, so it goes on playing by itself.
            PinkiePie_Light light = Find<PinkiePie_Light>();
            bool lit = light.GetComponent<Renderer>().enabled;
            run.Do("tap Light", "wait 0.1");
            Assert.NotEqual(lit, light.GetComponent<Renderer>().enabled);
            Assert.False(light.Animating);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void PartyDoorShowsTheNextGuestAndLoopsAndReplacedSequencesReportNoEnd()
    {
        using (GameRun run = Party("Trixie", 2, "Generic-Landing_Season2"))
        {
            Generic_PartyDoor door = Find<Generic_PartyDoor>();
            // The door opens for longer than a guest stays: the guest's end closes it, replacing the opening.
            List<string> doorDone = Completions(Animate(door.Door, "{'name':'Open','duration':2},{'name':'Close','duration':0.5}"));
            Animate(door.BonBon, "{'name':'BonBon','duration':1}");
            run.Do("tap PartyDoor", "wait 0.5", "tap PartyDoor");
            Assert.True(door.BonBon.visible && door.BonBon.IsPlaying() && !door.DragonEye.visible);
            run.Do("wait 1.5");
            Assert.Equal(new[] { "Close" }, doorDone);
            Assert.False(door.Animating || door.BonBon.visible);
            run.Do("tap PartyDoor", "wait 0.1");
            Assert.True(door.DragonEye.visible && door.DragonEye.currentSequence.name == "Eye");

            // The crystal's idle and glow loops never end; only its tap sequences do. The first tap turns the glow on.
            Generic_Crystal crystal = Find<Generic_Crystal>();
            List<string> crystalDone = Completions(Animate(crystal, "{'name':'IdleLoop','duration':0.5,'loop':'Loop'},{'name':'TapOff','duration':1},{'name':'Tap2','duration':1},{'name':'Tap2IdleLoop','duration':0.5,'loop':'Loop'}"));
            run.Do("tap Crystal", "wait 4");
            Assert.Equal("Tap2IdleLoop", crystal.GetComponent<FateAnimator>().currentSequence.name);
            run.Do("tap Crystal", "wait 4");
            Assert.Equal(new[] { "Tap2", "TapOff" }, crystalDone);
            Assert.Equal("IdleLoop", crystal.GetComponent<FateAnimator>().currentSequence.name);
            Assert.False(crystal.Animating);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void ATriggerPassedBlowsOneBubbleTheGiftBoxHopsAndTheBalloonSwingsOnItsString()
    {
        using (GameRun run = Party("Trixie", 1, "Generic-Landing"))
        {
            // The wand's sequence passes its trigger once.
            Generic_BubbleWand wand = Find<Generic_BubbleWand>();
            wand.animationName = "Wave";
            Animate(wand, "{'name':'Wave','duration':1,'triggers':[{'name':'Bubble','time':0.5}]}");
            run.Do("tap BubbleWand", "wait 2");
            Assert.Equal(1, wand.bubbleHolder.childCount);

            LandingGiftBox box = Find<LandingGiftBox>();
            Vector3 home = box.transform.localPosition;
            run.Do("tap LandingGiftBox", "wait 0.2");
            Assert.True(box.Animating && box.transform.localPosition.y > home.y);
            run.Do("wait 1.5");
            Assert.False(box.Animating);
            Assert.Equal(home, box.transform.localPosition);
            Assert.Equal(1, box.interactions);

            // The balloon hangs from a string tied where it stood, and the string swings.
            Transform balloon = Find<LandingBalloon>().transform;
            Assert.Equal("String", balloon.parent.name);
            Assert.Equal("Party", balloon.parent.parent.name);
            float angle = balloon.parent.localRotation.eulerAngles.z;
            run.Do("wait 1");
            Assert.NotEqual(angle, balloon.parent.localRotation.eulerAngles.z);

            Assert.Empty(EngineHost.Errors);
        }
    }

    [Theory]
    [InlineData("AppleJack", 1, "AppleJack-Landing", "AppleJack-Table", "AppleJack-Game", "AppleJack-Photo")]
    [InlineData("AppleJack", 2, "AppleJack-Landing_Season2", "AppleJack-Table_Season2", "AppleJack-Game", "AppleJack-Photo_Season2")]
    [InlineData("PrincessCelestia", 2, "PrincessCelestia-Landing", "PrincessCelestia-Table", "PrincessCelestia-Game", "PrincessCelestia-Photo")]
    [InlineData("Trixie", 1, "Generic-Landing", "Generic-Table", "Generic-Game", "Generic-Photo")]
    [InlineData("Trixie", 2, "Generic-Landing_Season2", "Generic-Table_Season2", "Generic-Game", "Generic-Photo_Season2")]
    public void MenuButtonsGoToTheRoomsOfTheHostsPartyAndTheTutorialsShowEachOnce(string host, int season, string landing, string table, string game, string photo)
    {
        using (GameRun run = Party(host, season, landing, tutorials: true))
        {
            // Each opening of the menu shows the next room's tutorial, which points at that room's button.
            string[][] rooms = { new[] { "spike_12", "TableButton", table }, new[] { "spike_16", "GameButton", game }, new[] { "spike_19", "CameraButton", photo } };
            run.Do("tap TabButton", "wait 3");
            foreach (string[] room in rooms)
            {
                Assert.Equal(1, run.Output.Split('\n').Count(l => l.Trim() == "Calling Tutorial: " + room[0]));
                Go(run, room[2], () => run.Do("tap " + room[1]));
                Visit(run, landing);
                run.Do("tap TabButton", "wait 3");
            }
            Assert.Equal(3, run.Output.Split('\n').Count(l => rooms.Any(r => l.Trim() == "Calling Tutorial: " + r[0])));
            // Back to the landing from another room.
            Go(run, landing, () => PulloutMenu.instance.GoToLanding());
        }
    }

    [Fact]
    public void HomeAsksFirstAndTheBackKeyOpensTheMenuThenGoesHome()
    {
        using (GameRun run = Party("RainbowDash", 1, "RainbowDash-Landing"))
        {
            // The landing's own button does nothing; Home asks first, and Cancel stays.
            run.Do("tap TabButton", "wait 3", "tap LandingButton", "tap HomeButton", "wait 1", "tap CancelButton", "wait 1");
            Assert.Null(GameObject.Find("PulloutMenu/Popup"));
            Assert.Equal("RainbowDash-Landing", EngineHost.OpenScenes.Last());
            Go(run, "Home", () => run.Do("tap HomeButton", "wait 1", "tap AcceptButton"));

            Visit(run, "RainbowDash-Landing");
            run.Do("key Escape", "key Escape");
            Assert.True(PulloutMenu.instance.open);
            Assert.Equal("RainbowDash-Landing", EngineHost.OpenScenes.Last());
            Go(run, "Home", () => run.Do("wait 3", "key Escape"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void FirstVisitOfARoomEarnsAStarAndXPOncePerSeason()
    {
        using (GameRun run = Party("Rarity", 1, "Rarity-Landing"))
        {
            run.Do("tap TabButton", "wait 3", "tap TabButton", "wait 1", "tap TabButton", "wait 3");
            Assert.Equal(new[] { "Landing" }, MainController.instance.PartyLocationsVisited);
            Assert.Equal(1, SaveManager.GetStarsEarned());
            Assert.Equal(0.25f, SaveManager.GetPonyXP("Rarity"));

            // Season 2 keeps its own list; a host still locked, past level 1, earns at half rate once the home
            // tutorial counts as seen (as every tutorial does with tutorials off).
            Assert.False(SaveManager.GetPonyUnlocked("Rarity"));
            SaveManager.SetPonyLevel("Rarity", 2, false);
            MainController.instance.CalendarSeason = 2;
            Visit(run, "Rarity-Landing_Season2");
            run.Do("tap TabButton", "wait 3");
            Assert.Equal(new[] { "Landing" }, MainController.instance.PartyLocationsVisited_Season2);
            Assert.Equal(2, SaveManager.GetStarsEarned());
            Assert.Equal(0.375f, SaveManager.GetPonyXP("Rarity"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void LevelUpShowsTheUnlockPopupThenTheHomeTutorial()
    {
        using (GameRun run = Party("TwilightSparkle", 1, "TwilightSparkle-Landing", tutorials: true))
        {
            SaveManager.SetPonyXP("TwilightSparkle", 0.75f, false);
            run.Do("tap TabButton", "wait 4");
            Assert.Equal(2, SaveManager.GetPonyLevel("TwilightSparkle"));
            Assert.Equal(0f, SaveManager.GetPonyXP("TwilightSparkle"));
            Assert.Equal("2", PulloutMenu.instance.Bar.transform.Find("Level/Text").GetComponent<tk2dTextMesh>().text);
            Assert.True(SaveManager.GetItemUnlocked(SaveManager.GetUnlockedItems("TwilightSparkle", 2)[0]));
            Assert.DoesNotContain("Calling Tutorial: spike_32", run.Output);
            run.Do("tap ConfirmLevelButton", "wait 4", "tap ConfirmItemButton", "wait 6");
            Assert.Contains("Calling Tutorial: spike_32", run.Output);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void LevelUpWithNothingNewToUnlockGoesStraightOnToTheHomeTutorial()
    {
        using (GameRun run = Party("TwilightSparkle", 1, "TwilightSparkle-Landing", tutorials: true))
        {
            SaveManager.SetPonyXP("TwilightSparkle", 0.75f, false);
            SaveManager.GetUnlockedItems("TwilightSparkle", 2).ForEach(SaveManager.SetItemUnlocked);
            run.Do("tap TabButton", "wait 4");
            Assert.Equal(2, SaveManager.GetPonyLevel("TwilightSparkle"));
            Assert.Null(GameObject.Find("Popup"));
            Assert.Contains("Calling Tutorial: spike_32", run.Output);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
