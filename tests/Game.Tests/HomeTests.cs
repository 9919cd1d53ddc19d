/*
 * Tests of the Home screen, each driven through a GameRun that starts the program, reaches Title,
 * optionally writes save state there through Home(state), then walks on to Home. The tests check
 * scene objects, SaveManager and PlayerPrefs values and the printed output, and every test ends by
 * asserting that EngineHost logged no errors. Save keys for dated invites and mail are built from
 * Day, so they follow the current culture's date format.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Home screen: mail and invitations, the party map, joining and hosting a party, the other buttons and the
/// welcome popup.</summary>
public class HomeTests
{
    /// <summary>
    /// Formats today plus the given offset with the current culture's short date pattern; negative
    /// offsets give past days, and the text changes with the culture, which the dashed-date test
    /// relies on.
    /// </summary>
    static string Day(int days)
    {
        return DateTime.Now.AddDays(days).ToShortDateString();
    }

    /// <summary>A start whose save is first put in a state (at Title, as earlier play would have left it), then Home.</summary>
    static GameRun Home(Action state)
    {
        // The state action runs only once Title is reached and before ToHome goes on, so Home's
        // loading sees the prepared save.
        GameRun run = new GameRun();
        Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
        state();
        run.ToHome();
        return run;
    }

    /// <summary>A player who has had the mail tutorial and the welcome.</summary>
    static void Returning()
    {
        SaveManager.SetTutorialSeen("spike_01");
        SaveManager.SetRevisitMessage(true);
    }

    static void ReloadHome(GameRun run)
    {
        // Counting earlier Home loads matters because Home is already open: waiting on OpenScenes
        // alone would pass at once, while a higher count proves a fresh load.
        int visits = EngineHost.LoadedScenes.Count(s => s == "Home");
        MainController.instance.FadeOutToScene("Home");
        Assert.True(run.RunUntil(() => EngineHost.LoadedScenes.Count(s => s == "Home") > visits));
        run.Do("wait 2");
    }

    [Fact]
    public void FirstMailIsOpenedAndAcceptedIntoTodaysPartyPins()
    {
        using (GameRun run = new GameRun())
        {
            run.ToHome();
            // Today's season 1 envelope is torn open; the season 2 postcard behind it is flipped.
            run.Do("tap MailButton", "wait 3", "tap Envelope", "wait 2");
            Transform letter = GameObject.Find("Invite0/Invitation").transform;
            Assert.False(letter.Find("Envelope").gameObject.activeSelf);
            Assert.True(letter.Find("Postcard").gameObject.activeSelf);
            // The second Envelope tap now hits the next invitation, the season 2 postcard that the
            // first acceptance left in front.
            run.Do("tap AcceptButton", "wait 4", "tap Envelope", "wait 2");
            Transform card = GameObject.Find("Invite1/Invitation/Postcard/Card").transform;
            Assert.True(card.Find("Invite-Back").gameObject.activeSelf);
            Assert.False(card.Find("Invite-Front").gameObject.activeSelf);
            run.Do("tap AcceptButton", "wait 4");

            // Both seasons' counts are summed because accepting both letters must empty the whole
            // mailbox.
            Assert.Equal(0, SaveManager.GetTotalMail() + SaveManager.GetTotalMail_Season2());
            Assert.NotEqual("", SaveManager.GetInvite(Day(0))[0]);
            Assert.NotEqual("", SaveManager.GetInvite_Season2(Day(0))[0]);
            Assert.NotNull(GameObject.Find("Pins/Pin-Party-1"));
            Assert.NotNull(GameObject.Find("Pins/Pin-Party-2"));
            Assert.False(HomeUIManager.instance.Fade.gameObject.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void EmptyMailboxErrsAndMailComesAtMostOnceAnHour()
    {
        using (GameRun run = Home(() =>
        {
            Returning();
            SaveManager.SetInvite(Day(0), "AppleJack", 0);
            SaveManager.SetInvite_Season2(Day(0), "Rarity", 0);
            SaveManager.SetFirstMailEarned(true);
            // The stored delivery time, kept as DateTime.ToBinary, is only thirty minutes old,
            // under the hour, so this visit to Home brings no mail.
            PlayerPrefsX.SetLong("MailDeliveryDate", DateTime.Now.AddMinutes(-30).ToBinary());
        }))
        {
            Assert.Equal(0, SaveManager.GetTotalMail() + SaveManager.GetTotalMail_Season2());
            // Each tap on the empty mailbox errs; the reminder comes on the first tap and every fifth after it.
            float before = Time.time;
            // Six taps give the reminder on tap 1 and again on tap 6, five after the first, hence
            // two tutorial lines below.
            for (int i = 0; i < 6; i++)
            {
                run.Do("tap MailButton", "wait 0.5");
            }
            // The error sound's entry in timePlaying must be later than the time taken before the
            // taps, so it played during them.
            Assert.True(SoundManager.timePlaying["sfx5_invites_no"] > before);
            Assert.Equal(2, run.Output.Split('\n').Count(l => l.Trim() == "Calling Tutorial: spike_06"));

            // An hour on, one mail comes for a later day; the next visit within the hour brings none.
            PlayerPrefsX.SetLong("MailDeliveryDate", DateTime.Now.AddHours(-2).ToBinary());
            // Two hours back is past the hour, so this reload delivers one mail.
            ReloadHome(run);
            Assert.Equal(1, SaveManager.GetTotalMail() + SaveManager.GetTotalMail_Season2());
            Assert.False(SaveManager.CheckMail(0) || SaveManager.CheckMail_Season2(0));
            ReloadHome(run);
            Assert.Equal(1, SaveManager.GetTotalMail() + SaveManager.GetTotalMail_Season2());
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void MapPinsTheComingWeekAndDropsExpiredInvites()
    {
        using (GameRun run = Home(() =>
        {
            Returning();
            foreach (int day in new[] { -1, 0, 2, 4, 9 })
            {
                // Day -1 is expired, day 0 is today's AppleJack party, days 2 and 4 fall in the
                // coming week and day 9 lies beyond it.
                SaveManager.SetInvite(Day(day), day == 0 ? "AppleJack" : "Common", 0);
            }
            SaveManager.SetInvite_Season2(Day(3), "Fluttershy", 0);
        }))
        {
            // The expired invite is dropped both as its own key and from the Invites list.
            Assert.False(PlayerPrefs.HasKey("Invite-" + Day(-1)));
            Assert.DoesNotContain("Invite-" + Day(-1), PlayerPrefsX.GetStringArray("Invites"));
            Assert.NotNull(GameObject.Find("Pins/Pin-Party-1"));
            Assert.Null(GameObject.Find("Pins/Pin-Party-2"));
            // Season 1's later days (not the ninth) gather under the multipin; season 2's get their own pin.
            Transform multi = HomeUIManager.instance.MultiPin.transform;
            // Only days 2 and 4 gather: today has its own pin, day -1 is gone and day 9 is past
            // the week, so the counter reads 2.
            Assert.Equal(2, multi.Find("Childs").childCount);
            Assert.Equal("2", multi.Find("Arrow/Counter/CounterText").GetComponent<tk2dTextMesh>().text);
            Transform pin = GameObject.Find("Pins/Pin-General").transform;
            tk2dTextMesh away = pin.Find("Arrow/PulloutRight/DaysAwayText").GetComponent<tk2dTextMesh>();
            tk2dTextMesh day = pin.Find("Arrow/PulloutRight/DayText").GetComponent<tk2dTextMesh>();
            // The single season 2 invite, three days out, gets the general pin.
            Assert.Equal("IN 3 DAYS", away.text);
            Assert.Equal(DateTime.Now.AddDays(3).DayOfWeek.ToString().ToUpper(), day.text);
            // One train a weekday: Monday to Thursday are the four trains, then Friday starts over.
            int train = ((int)DateTime.Now.DayOfWeek + 6) % 7 % 4;
            // For Sunday, DayOfWeek 0 gives (0 + 6) % 7 = 6 and 6 % 4 = 2, so the third train
            // shows; Friday gives 11 % 7 = 4 and 4 % 4 = 0.
            Assert.Equal(new[] { train }, Enumerable.Range(0, 4).Where(i => HomeUIManager.instance.WorldMap.Trains[i].gameObject.activeSelf));

            // A tap opens the pin's pull-out to its wider text and shows both texts.
            run.Do("tap Pin-General/Arrow/Icon", "wait 1");
            float widest = Math.Max(away.GetEstimatedMeshBoundsForString(away.text).size.x, day.GetEstimatedMeshBoundsForString(day.text).size.x);
            // The pull-out is 100 units wider than the wider of the two estimated text widths.
            Assert.Equal(widest + 100, pin.Find("Arrow/PulloutRight").GetComponent<tk2dSlicedSprite>().dimensions.x);
            Assert.Equal(1f, away.color.a);
            Assert.Equal(1f, day.color.a);
            // A tap on the multipin closes it and fans its pins out, the nearest day first.
            run.Do("tap MultiPin", "wait 1");
            Assert.Equal(0f, pin.Find("Arrow/PulloutRight").GetComponent<tk2dSlicedSprite>().dimensions.x);
            StoredPinData[] fanned = multi.Find("Childs").GetComponentsInChildren<StoredPinData>().OrderBy(p => p.transform.localPosition.x).ToArray();
            Assert.Equal(new[] { 2, 4 }, fanned.Select(p => p.Data.Day));
            // Fanned pins sit 100 units apart, day 2 at 0 and day 4 at 100.
            Assert.Equal(new[] { 0f, 100f }, fanned.Select(p => p.transform.localPosition.x));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void DatesWrittenWithDashesExpireTooAndADaysInviteIsListedOnce()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The nl-NL culture writes short dates with dashes; the finally block puts the old culture
        // back so later tests, which run one after another, are not affected.
        CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
        try
        {
            using (GameRun run = Home(() =>
            {
                Returning();
                SaveManager.SetInvite(Day(-1), "Common", 0);
                SaveManager.SetInvite(Day(0), "AppleJack", 0);
                // The same day is set twice so that the Invites list can be checked to hold it
                // only once.
                SaveManager.SetInvite(Day(0), "AppleJack", 1);
                SaveManager.AddMail("Rarity", -2);
            }))
            {
                Assert.Contains("-", Day(0));
                // Exactly today's key is left: the expired day -1 is gone and the doubled day
                // appears once.
                Assert.Equal(new[] { "Invite-" + Day(0) }, PlayerPrefsX.GetStringArray("Invites"));
                Assert.False(PlayerPrefs.HasKey("Mail-" + Day(-2)));
                Assert.NotNull(GameObject.Find("Pins/Pin-Party-1"));
                Assert.Empty(EngineHost.Errors);
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SecondTapOnTodaysPartyPinJoinsThePartyThroughScan()
    {
        using (GameRun run = Home(() =>
        {
            Returning();
            SaveManager.SetTutorialSeen("spike_31");
            SaveManager.SetInvite_Season2(Day(0), "Rarity", 0);
        }))
        {
            // The first tap only opens the pin, so the scene stays Home.
            run.Do("tap Pin-Party-1/Arrow/Icon", "wait 1");
            Assert.True(GameObject.Find("Pin-Party-1").GetComponent<StoredPinData>().Data.PinOpen);
            Assert.Equal("Home", MainController.instance.loadedScene);
            // The second tap, with no wait, joins at once: season, host, analytics and scan mode
            // are set before Scan opens.
            run.Do("tap Pin-Party-1/Arrow/Icon");
            // The only invite today is season 2's, yet it is Pin-Party-1 that joins with season 2,
            // so the pin's number does not fix the season.
            Assert.Equal(2, MainController.instance.CalendarSeason);
            Assert.Equal("Rarity", MainController.instance.CalendarHost);
            Assert.Contains("analytics: Party Attended {Season=2, Pony=Rarity}", run.Output);
            Assert.Equal(MainController.ScanMode.Join, MainController.instance.scanMode);
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Scan"), 10f));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void OnlyTheOpenPinJoinsAndACommonHostIsAMinorPony()
    {
        using (GameRun run = Home(() =>
        {
            Returning();
            SaveManager.SetTutorialSeen("spike_31");
            SaveManager.SetInvite(Day(0), "Common", 0);
            SaveManager.SetInvite_Season2(Day(0), "Common", 0);
        }))
        {
            // Opening the other pin closes the first, so the next tap on the first only opens it again.
            run.Do("tap Pin-Party-1/Arrow/Icon", "wait 1", "tap Pin-Party-2/Arrow/Icon", "wait 1");
            Assert.False(GameObject.Find("Pin-Party-1").GetComponent<StoredPinData>().Data.PinOpen);
            run.Do("tap Pin-Party-1/Arrow/Icon", "wait 1");
            Assert.DoesNotContain("Party Attended", run.Output);
            run.Do("tap Pin-Party-1/Arrow/Icon");
            Assert.Equal(1, MainController.instance.CalendarSeason);
            // A Common host is replaced by one of the season 1 minor hosts or PrincessCelestia.
            Assert.Contains(MainController.instance.CalendarHost, SaveManager.MinorHostCharacters_Season1.Concat(new[] { "PrincessCelestia" }));
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Scan"), 10f));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void PartyButtonFiresTheCannonThenHostsThroughScan()
    {
        using (GameRun run = Home(Returning))
        {
            // No wait follows the tap, so the sparkle, the input blocker and the cannon's
            // HomeBlast sequence are checked in the same moment, before Scan opens.
            run.Do("tap PartyButton");
            Transform party = GameObject.Find("HomeUIManager/PartyButton").transform;
            Assert.False(party.Find("Sparkle").gameObject.activeSelf);
            Assert.True(HomeUIManager.instance.InputBlocker.activeSelf);
            Assert.Equal("HomeBlast", party.Find("Cannon").GetComponent<FateAnimator>().currentSequence.name);
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Scan"), 10f));
            Assert.Equal(MainController.ScanMode.Host, MainController.instance.scanMode);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void OtherButtonsGoToTheirScenes()
    {
        using (GameRun run = Home(Returning))
        {
            foreach ((string button, string scene) in new[] { ("PhotosButton", "Photo"), ("GoodiesButton", "Goodies"),
                ("ScanButton", "PonyZappar"), ("CreditsButton", "Credits") })
            {
                run.Do("wait 1", "tap " + button);
                Assert.True(run.RunUntil(() => MainController.instance.loadedScene == scene, 10f), button);
                // OpenScenes must hold the scene exactly when EngineHost knows a scene by that
                // name; loadedScene is checked by name either way.
                Assert.Equal(EngineHost.Scenes.Any(s => s.name == scene), EngineHost.OpenScenes.Contains(scene));
                // Going back to Home between buttons lets each button start from a freshly loaded
                // Home.
                ReloadHome(run);
            }
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void WelcomePopupShowsOnceAndHoldsTheMailUntilClosed()
    {
        string data;
        // Only the mail tutorial is marked seen and the welcome is not, so the welcome popup shows
        // on this first visit.
        using (GameRun run = Home(() => SaveManager.SetTutorialSeen("spike_01")))
        {
            // Today's mail has come, but the mailbox fills only when the popup closes.
            tk2dSprite letter = HomeUIManager.instance.Mail.Find("Mail1").GetComponent<tk2dSprite>();
            Assert.NotNull(GameObject.Find("HomeUIManager/GeneralPopup"));
            // The letter stays fully transparent while the popup is open.
            Assert.Equal(0f, letter.color.a);
            run.Do("tap CancelButton", "wait 1");
            Assert.Null(GameObject.Find("HomeUIManager/GeneralPopup"));
            Assert.Equal(1f, letter.color.a);
            // The data path is kept so the second start reads the save this run left.
            data = run.DataPath;
        }
        // The second GameRun resets the static fields again but reuses the folder, as a relaunch
        // of the game would.
        using (GameRun second = new GameRun(dataPath: data))
        {
            second.ToHome();
            Assert.Null(GameObject.Find("HomeUIManager/GeneralPopup"));
            // With the welcome already shown, the second visit shows no popup and calls the
            // spike_02 tutorial instead.
            Assert.Contains("Calling Tutorial: spike_02", second.Output);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
