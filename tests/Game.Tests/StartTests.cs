using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The run from the start to Home: the expansion gate, the save, the language pack, Title, the back key, pausing,
/// and the first-visit tutorials.</summary>
public class StartTests
{
    [Fact]
    public void FirstStartCreatesTheSaveAndReachesTitleInTheDeviceLanguageOrTheFallback()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        string french = Path.Combine(Resources.Root, "Localization", "fr_strings.json");
        CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
        try
        {
            using (GameRun run = new GameRun())
            {
                Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
                Assert.True(File.Exists(Path.Combine(run.DataPath, "obb", "main.1.obb")));
                Assert.Equal(new[] { "Start", "Init", "Splash", "Title" }, EngineHost.LoadedScenes);
                // No French strings ship, so the game falls back to English.
                Assert.Equal("en", SaveManager.LANGUAGE);
                Assert.Equal(1, PlayerPrefs.GetInt("GameSaved"));
                Assert.Equal(1, PlayerPrefs.GetInt("AppleJack-Level"));
                Assert.Empty(EngineHost.Errors);
            }
            // Quitting writes the save to its file.
            Assert.Contains("\"GameSaved\"", File.ReadAllText(PlayerPrefs.FilePath));

            // Where the device language's strings ship, it is kept, and its voice pack is asked of the bundle server.
            File.Copy(Path.Combine(Resources.Root, "Localization", "en_strings.json"), french);
            using (GameRun run = new GameRun())
            {
                Assert.True(run.RunUntil(() => GameObject.Find("Popup") != null, 30f));
                Assert.Equal("fr", SaveManager.LANGUAGE);
                Assert.Contains("Downloading Asset: fr_vo", run.Output);
            }
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
            File.Delete(french);
        }
    }

    [Fact]
    public void SecondStartLoadsTheSaveInsteadOfANewOne()
    {
        string data;
        using (GameRun first = new GameRun())
        {
            Assert.True(first.RunUntil(() => Application.loadedLevelName == "Title"));
            SaveManager.SetPonyLevel("AppleJack", 3, false);
            data = first.DataPath;
        }
        using (GameRun second = new GameRun(dataPath: data))
        {
            Assert.True(second.RunUntil(() => Application.loadedLevelName == "Title"));
            Assert.Equal(3, SaveManager.GetPonyLevel("AppleJack"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void MissingLanguagePackOffersToGoOnOrQuit()
    {
        foreach (string answer in new[] { "AcceptButton", "CancelButton" })
        {
            using (GameRun run = new GameRun())
            {
                // The device's language pack is not included, so it is fetched from the bundle server, which lacks it.
                Assert.True(run.RunUntil(() => Application.loadedLevelName == "Init"));
                InitController.instance.IncludedLanguages = new string[0];
                Assert.True(run.RunUntil(() => GameObject.Find("Popup") != null, 30f));
                run.Do("tap " + answer, "wait 10");
                if (answer == "AcceptButton")
                {
                    Assert.Equal("Title", Application.loadedLevelName);
                }
                else
                {
                    Assert.True(EngineHost.QuitRequested);
                    Assert.DoesNotContain("Splash", EngineHost.LoadedScenes);
                }
                Assert.Empty(EngineHost.Errors);
            }
        }
    }

    [Fact]
    public void PlayButtonPressesScalesAndFadesThroughLoadingToHome()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
            run.Do("wait 1");
            tk2dUIItem play = GameObject.Find("PlayButton").GetComponent<tk2dUIItem>();
            tk2dSlicedSprite fade = MainController.instance.fader.GetComponent<tk2dSlicedSprite>();

            // The press shrinks the button to 0.9 in 0.1 s; the release brings it back in 0.25 s and clicks.
            tk2dUIManager.PressItem(play, Vector2.zero);
            EngineHost.Run(0.1f + EngineHost.FrameTime);
            Assert.Equal(Vector3.one * 0.9f, play.transform.localScale);
            tk2dUIManager.ReleaseTouch();
            EngineHost.Step();
            Assert.True(MainController.instance.fader.gameObject.activeSelf);
            EngineHost.Run(0.25f);
            Assert.Equal(Vector3.one, play.transform.localScale);

            // The fader reaches full black at the end of its time; then its callback goes to Loading, and on to Home.
            EngineHost.Run(MainController.instance.faderTime - 0.25f);
            Assert.Equal(1f, fade.color.a);
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.SequenceEqual(new[] { "Loading", "Home" }), 5f));
            Assert.Equal("Home", MainController.instance.loadedScene);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void FirstHomeVisitShowsTheMailTutorialOnce()
    {
        using (GameRun run = new GameRun())
        {
            run.ToHome();
            Assert.True(TutorialManager.instance.isTutorial);
            Assert.Contains("spike_01", PlayerPrefsX.GetStringArray("Tutorials"));

            // The tutorial points at the mailbox and only a tap there closes it: the envelope's tutorial follows.
            run.Do("tap MailButton", "wait 1");
            Assert.Contains("Calling Tutorial: spike_03", run.Output);
            Assert.False(GameObject.Find("GoodiesButton").GetComponent<tk2dUIItem>().enabled);
            // Stopping a tutorial before its target is tapped gives the other buttons back.
            TutorialManager.instance.StopTutorial();
            Assert.True(GameObject.Find("GoodiesButton").GetComponent<tk2dUIItem>().enabled);

            MainController.instance.FadeOutToScene("Home");
            run.Do("wait 5");
            Assert.Equal(1, run.Output.Split('\n').Count(l => l.Trim() == "Calling Tutorial: spike_01"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void ResumingAfterTheInvitesExpiredGoesHome()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
            run.Do("wait 1", "pause", "resume", "wait 3");
            Assert.DoesNotContain("Loading", EngineHost.LoadedScenes);

            // An invite for a day gone by is cleaned up on resume, and the game goes Home.
            SaveManager.SetInvite(System.DateTime.Now.AddDays(-2).ToShortDateString(), "AppleJack");
            run.Do("pause", "resume", "wait 5");
            Assert.Contains("Home", EngineHost.OpenScenes);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void BackKeyLeavesAScreenForItsFixedPlaceOrTheOneBeforeTheScanner()
    {
        using (GameRun run = new GameRun())
        {
            run.ToHome();
            TutorialManager.instance.StopTutorial();
            MainController.instance.FadeOutToScene("Goodies");
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Goodies")));
            run.Do("wait 2");
            MainController.instance.FadeOutToScene("PonyZappar");
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("PonyZappar")));

            // The code scanner goes back where it came from; the collection goes Home.
            run.Do("wait 2", "key Escape", "wait 3");
            Assert.Contains("Goodies", EngineHost.OpenScenes);
            run.Do("wait 1", "key Escape", "wait 3");
            Assert.Contains("Home", EngineHost.OpenScenes);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void ADelayedSoundIsNotDoneUntilItsDelayAndLengthHavePassed()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
            // A blank clip lasts no time: a sound delayed by a second is still to play half a second on, and done after it.
            SoundManager.PlaySound("sfx9_general_tap", true, true, 1f);
            run.Do("wait 0.5");
            Assert.True(SoundManager.isPlayingSound("sfx9_general_tap"));
            run.Do("wait 0.6");
            Assert.False(SoundManager.isPlayingSound("sfx9_general_tap"));
        }
    }

    [Fact]
    public void ChainedLinesThatMustNotOverridePlayInTurnAndHoldOffSuchALineFromOutside()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
            run.Do("wait 1");
            // A line loaded on its own twice is held once. Blank clips last no time, so a line takes its 0.5 s gap.
            SoundManager.LoadVoiceOverSpecific("Spike", "Spike", "spike_a");
            SoundManager.LoadVoiceOverSpecific("Spike", "Spike", "spike_a");
            SoundManager.LoadVoiceOverSpecific("Spike", "Spike", "spike_b");
            bool finished = false;
            SoundManager.OnVOFinishCallback += () => finished = true;
            SoundManager.PlayVoiceOverChain(new[] { "spike_a", "spike_b" }, "Spike", 0f, true);
            run.Do("wait 0.1");
            Assert.Equal("VoiceOver/Spike/spike_a", SoundManager.currentVoiceOverPath);
            SoundManager.PlayVoiceOver("spike_b", "Spike", 0f, true);
            Assert.Equal("VoiceOver/Spike/spike_a", SoundManager.currentVoiceOverPath);
            run.Do("wait 0.6");
            Assert.Equal("VoiceOver/Spike/spike_b", SoundManager.currentVoiceOverPath);
            Assert.False(finished);
            run.Do("wait 0.6");
            Assert.True(finished);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void MutingReachesAGamesOwnSoundsAndLoweredMusicSettlesAtItsLevel()
    {
        string folder = Path.Combine(Resources.Root, "Sounds", "SFX", "TestGame");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, "sfx_test.ogg"), new byte[0]);
        try
        {
            using (GameRun run = new GameRun())
            {
                Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
                SoundManager.LoadSFX("TestGame");
                SoundManager.MuteSFX(true);
                Assert.True(SoundManager.soundObject.Find("SFX/TestGame/sfx_test").audio.mute);
                Assert.True(SoundManager.soundObject.Find("sfx9_general_tap").audio.mute);

                // The title's music, asked to go well below its level with no line playing, gets there and stays.
                run.Do("wait 1");
                SoundManager.Instance.StartCoroutine(SoundManager.Instance.lowerVolume(SoundManager.currentMusic, 0.1f));
                run.Do("wait 1");
                Assert.Equal(0.1f, SoundManager.getVolume(SoundManager.currentMusic), 3);
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
