/*
 * Drives the code-scanning scenes through a GameRun and checks the results on MainController,
 * PlayerPrefs, SaveManager and the engine's error list. ToScan and ToPonyZappar each reach Home,
 * set any party state the scene needs, fade to the scene and wait for it to open. Reveal then
 * types a code to the live scanner and polls until the scan is handled. ScanGuest does the same
 * for one guest seat once that seat's button is up. Every test ends by asserting that EngineHost
 * logged no errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Scanning codes: hosting and joining a party in "Scan", backing out of the scanner, and unlocking a pony in
/// "PonyZappar". The camera is the typed `scan CODE`.</summary>
public class ScanTests
{
    /// <summary>
    /// host and season default to null and 0, which suits Host mode, where the host comes from the
    /// first scan instead.
    /// </summary>
    static GameRun ToScan(MainController.ScanMode mode, string host = null, int season = 0)
    {
        GameRun run = new GameRun();
        run.ToHome();
        // As Home does on a party pin (Join, with the invitation's host and season) or after the party cannon (Host).
        MainController.instance.CalendarHost = host;
        MainController.instance.CalendarSeason = season;
        MainController.instance.scanMode = mode;
        MainController.instance.FadeOutToScene("Scan");
        // RunUntil returns false if the scene never opens, and the Assert turns that into a test
        // failure here rather than a confusing one later.
        Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Scan")));
        // Gives the newly opened scene three seconds before the caller starts tapping.
        run.Do("wait 3");
        return run;
    }

    static GameRun ToPonyZappar()
    {
        GameRun run = new GameRun();
        run.ToHome();
        // As Home's scan button does (its first visit's tutorial holds every other button).
        MainController.instance.FadeOutToScene("PonyZappar");
        Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("PonyZappar")));
        run.Do("wait 3");
        return run;
    }

    /// <summary>
    /// Looked up again on every read, so it becomes null once the scanner object is gone; Reveal
    /// and the close test use that null to mean the scanner has shut.
    /// </summary>
    static ZapparHandler Scanner
    {
        get { return Object.FindObjectOfType<ZapparHandler>(); }
    }

    /// <summary>Shows the code to the running scanner, waits out the reveal, confirms the unlock popup if one comes, and
    /// answers whether the rainbows played.</summary>
    static bool Reveal(GameRun run, string code)
    {
        run.Do("scan " + code);
        bool rainbows = false;
        Assert.True(run.RunUntil(() =>
        {
            // The |= keeps a Rainbows object seen on any polled frame, even if it has vanished by
            // the time the loop ends.
            rainbows |= GameObject.Find("Rainbows") != null;
            // Polling stops when the scanner has gone (a scan handled with no popup) or when the
            // unlock popup's confirm button appears, whichever comes first.
            return Scanner == null || GameObject.Find("ConfirmItemButton") != null;
        }));
        if (GameObject.Find("ConfirmItemButton") != null)
        {
            // After confirming, the helper waits up to 10 s for the popup to close so that the
            // next step starts on a clear screen.
            run.Do("wait 2", "tap ConfirmItemButton");
            Assert.True(run.RunUntil(() => GameObject.Find("Popup") == null, 10f));
        }
        return rainbows;
    }

    static void ScanGuest(GameRun run, int guest, string code)
    {
        // A guest's seat button may take a while to come up after the previous scan, so this waits
        // up to 15 s for it.
        Assert.True(run.RunUntil(() => GameObject.Find("ScanButton-Guest" + guest) != null, 15f));
        run.Do("wait 1", "tap ScanButton-Guest" + guest, "wait 3");
        Reveal(run, code);
    }

    [Fact]
    public void HostingScansTheHostThenThreeGuestsAndLoadsTheHostsLanding()
    {
        using (GameRun run = ToScan(MainController.ScanMode.Host))
        {
            run.Do("tap ScanButton", "wait 3");
            // The code reaches the scanner through the tracker's message; a pony not yet unlocked brings the rainbows.
            Assert.True(Reveal(run, "47150267"));
            Assert.Contains("Setup scannedPonyCode: 47150267", run.Output);
            // DidScanHost may become true after the reveal ends, so it is polled for up to 10 s.
            Assert.True(run.RunUntil(() => MainController.instance.DidScanHost, 10f));
            Assert.Equal(1, PlayerPrefs.GetInt("AppleJack-Unlocked"));
            // A season 2 code.
            Assert.Equal(2, MainController.instance.CalendarSeason);
            ScanGuest(run, 1, "9624813");
            ScanGuest(run, 2, "31028410");
            ScanGuest(run, 3, "16207051");
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("AppleJack-Landing_Season2"), 20f));
            Assert.Equal(new[] { "AppleJack", "PinkiePie", "Rarity", "Fluttershy" }, MainController.instance.CurrentPlayers);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void JoiningSeatsTheInvitedHostAndTheRouletteFillsTheGuests()
    {
        using (GameRun run = ToScan(MainController.ScanMode.Join, "Rarity", 1))
        {
            // In Join mode the invited host from ToScan is already seated before any scan.
            Assert.Equal(new[] { "Rarity" }, MainController.instance.CurrentPlayers);
            run.Do("tap PlayButton");
            // The landing's name comes from the host alone, "Rarity-Landing", because the season
            // passed in is 1.
            Assert.True(run.RunUntil(() => MainController.instance.loadedScene == "Rarity-Landing", 40f));
            // Four distinct names means the roulette seated three different guests and none of
            // them repeats the host.
            Assert.Equal(4, MainController.instance.CurrentPlayers.Distinct().Count());
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void ClosingTheScannerSavesNothingAndItsHelpVideoRestartsTheCamera()
    {
        using (GameRun run = ToScan(MainController.ScanMode.Host))
        {
            run.Do("tap ScanButton", "wait 3", "tap QuestionButton", "wait 1");
            Assert.Contains("movie: Videos/ZapparTutorial.mp4", run.Output);
            Assert.True(Zappar.TrackerStandIn.Scan("12345"));
            run.Do("wait 1", "tap CloseButton");
            Assert.True(run.RunUntil(() => Scanner == null, 5f));
            Assert.False(Zappar.TrackerStandIn.Scan("14115995"));
            run.Do("wait 2");
            // Closing after the help video must leave no player seated and no pony unlocked, and
            // must put the Scan button back.
            Assert.Empty(MainController.instance.CurrentPlayers);
            Assert.Equal(0, SaveManager.GetTotalPoniesUnlocked());
            Assert.NotNull(GameObject.Find("ScanUIManager/ScanButton"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void ScanningOutsideAPartyUnlocksThePonyAndItsItemsThenGoesToGoodies()
    {
        using (GameRun run = ToPonyZappar())
        {
            run.Do("scan 31028410");
            // Outside a party, a locked pony's code brings up the unlock popup, so the test waits
            // on its confirm button for up to 30 s.
            Assert.True(run.RunUntil(() => GameObject.Find("ConfirmItemButton") != null, 30f));
            Assert.True(SaveManager.GetPonyUnlocked("Rarity"));
            // The items come from both the pony and the code scanned.
            string[] items = SaveManager.GetScannedItems("Rarity", "31028410").ToArray();
            Assert.NotEmpty(items);
            Assert.All(items, item => Assert.True(SaveManager.GetItemUnlocked(item)));
            Assert.NotNull(GameObject.Find("Popup/BG/Item1/Item"));
            run.Do("wait 2", "tap ConfirmItemButton");
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Goodies"), 15f));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void UnknownCodesAndAGuestAlreadySeatedLeaveTheSlotOpen()
    {
        using (GameRun run = ToScan(MainController.ScanMode.Join, "Rarity", 1))
        {
            run.Do("tap ScanButton-Guest1", "wait 3", "scan 12345", "wait 3");
            // An unknown code leaves foundPonyCode at 0, and the seat stays open for the next
            // scan.
            Assert.Equal(0, Scanner.foundPonyCode);
            // The host's own code, shown for a guest.
            Reveal(run, "31028410");
            ScanGuest(run, 1, "9624813");
            // Only one guest is added, so the list grows from 1 to 2 players.
            Assert.True(run.RunUntil(() => MainController.instance.CurrentPlayers.Count == 2, 10f));
            Assert.Equal(new[] { "Rarity", "PinkiePie" }, MainController.instance.CurrentPlayers);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void APonyUnlockedWithItsItemsSkipsTheRainbowsAndThePopup()
    {
        using (GameRun run = ToPonyZappar())
        {
            // Unlocking the pony and all its scanned items first means nothing new can be
            // revealed.
            SaveManager.SetPonyUnlocked("Rarity", 0, true);
            foreach (string item in SaveManager.GetScannedItems("Rarity", "31028410"))
            {
                SaveManager.SetItemUnlocked(item);
            }
            // False means no Rainbows object appeared; the scene still goes on to Goodies.
            Assert.False(Reveal(run, "31028410"));
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Goodies"), 15f));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void ClosingTheUnlockScannerGoesBackWhereItCameFrom()
    {
        using (GameRun run = ToPonyZappar())
        {
            run.Do("tap CloseButton");
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Home"), 15f));
            // Backing out of the unlock scanner must not count any pony as unlocked.
            Assert.Equal(0, SaveManager.GetTotalPoniesUnlocked());
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Theory]
    [InlineData("PrincessCelestia", 2, "PrincessCelestia-Landing")]
    [InlineData("Blossomforth", 1, "Generic-Landing")]
    [InlineData("Blossomforth", 2, "Generic-Landing_Season2")]
    public void TheLandingFollowsTheHostAndTheSeason(string host, int season, string landing)
    {
        // Named hosts get their own landing, while Blossomforth gets the generic one; in both
        // cases season 2 adds the _Season2 suffix.
        using (GameRun run = ToScan(MainController.ScanMode.Join, host, season))
        {
            run.Do("tap PlayButton");
            Assert.True(run.RunUntil(() => MainController.instance.loadedScene == landing, 40f));
            Assert.Empty(EngineHost.Errors);
        }
    }
}
