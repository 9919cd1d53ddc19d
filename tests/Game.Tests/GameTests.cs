using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game setup and the games of AppleJack, Fluttershy, PinkiePie and PrincessCelestia, each from a party's
/// Game button to its ending.</summary>
public class GameTests
{
    /// <summary>A party as the scan screen leaves it (the host and three guests), then its game, as the pull-out menu's
    /// Game button loads it.</summary>
    static GameRun ToGame(string host)
    {
        GameRun run = new GameRun();
        run.ToHome();
        MainController.instance.CurrentPlayers = new List<string> { host, "Rarity", "RainbowDash", "TwilightSparkle" };
        MainController.instance.CalendarSeason = 1;
        MainController.instance.FadeOutToSceneParty(host + "-Game");
        Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains(host + "-Game")));
        run.Do("wait 2");
        return run;
    }

    /// <summary>The host takes the top-left seat and presses Play; the game starts after the countdown.</summary>
    static void Play(GameRun run)
    {
        run.Do("drag Pony1 -800 550", "wait 1", "tap PlayButton");
        Assert.True(run.RunUntil(() => GameUIManager.instance.gameStarted, 15f));
    }

    /// <summary>A finger down on the item, then each frame on the world point that `at` gives, then lifted.</summary>
    static void Finger(Component item, int frames, Func<int, Vector3> at)
    {
        Camera cam = GameUIManager.instance.cam;
        tk2dUIManager.PressItem(item.GetComponent<tk2dUIItem>(), cam.WorldToScreenPoint(item.transform.position));
        EngineHost.Step();
        for (int i = 1; i <= frames; i++)
        {
            tk2dUIManager.MoveTouch(cam.WorldToScreenPoint(at(i)));
            EngineHost.Step();
        }
        tk2dUIManager.ReleaseTouch();
        EngineHost.Step();
    }

    /// <summary>A swipe from the item's place by the given offset, over ten frames.</summary>
    static void Swipe(Component item, Vector3 by)
    {
        Vector3 from = item.transform.position;
        Finger(item, 10, i => from + by * (i / 10f));
    }

    /// <summary>Runs to the ending; the winner is the seat with the most points (the lowest seat on a tie): the ending
    /// names it, and its pony says the winner's line. Returns the seats' points.</summary>
    static int[] Ending(GameRun run)
    {
        Assert.True(run.RunUntil(() => GameUIManager.instance.DidVisit, 120f));
        run.Do("wait 1");
        Transform ending = GameUIManager.instance.Ending;
        int[] points = Enumerable.Range(0, 4)
            .Select(s => int.Parse(ending.Find("Tally/Tally" + s + "/Text").GetComponent<tk2dTextMesh>().text.TrimStart('+'))).ToArray();
        int winner = Array.IndexOf(points, points.Max());
        Assert.Equal("WINNER!", ending.Find("EndingText").GetComponent<tk2dTextMesh>().text);
        Assert.Contains("vo: " + GameUIManager.instance.PonySlots[winner].ToLower() + "_23", run.Output);
        Assert.Empty(EngineHost.Errors);
        return points;
    }

    [Fact]
    public void OnlyAnEmptySeatTakesAPonyAndATappedSeatLetsItGo()
    {
        using (GameRun run = ToGame("AppleJack"))
        {
            GameSetupUIManager setup = GameSetupUIManager.instance;
            CutieCorner seat = setup.Corners[0];
            Vector3 home = setup.Items[1].transform.position;
            run.Do("drag Pony1 -800 550", "wait 1");
            Assert.Equal("AppleJack", seat.Pony);
            Assert.True(setup.PlayButton.gameObject.activeSelf);

            // A second pony dropped on the taken seat is not seated: it goes back to its place.
            run.Do("drag Pony2 -800 550", "wait 1");
            Assert.Equal("AppleJack", seat.Pony);
            Assert.Equal(setup.transform, setup.Items[1].transform.parent);
            Assert.True(Vector3.Distance(home, setup.Items[1].transform.position) < 1f);

            // Tapping the seat frees it; with no seat taken Play goes away; then the seat takes the second pony.
            run.Do("tap Corner1", "wait 1");
            Assert.Equal("", seat.Pony);
            Assert.Equal(setup.CenterAnchor, setup.Items[0].transform.parent);
            Assert.False(setup.PlayButton.gameObject.activeSelf);
            run.Do("drag Pony2 -800 550", "wait 1");
            Assert.Equal("Rarity", seat.Pony);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void PlayFillsTheEmptySeatsWithComputerPlayersCountsDownAndTheEndingGivesTheVisitsStarAndXPThenReplay()
    {
        using (GameRun run = ToGame("AppleJack"))
        {
            // A player past the pull-out menu's room tutorials: the ending offers Replay.
            foreach (string tutorial in new[] { "spike_12", "spike_16", "spike_19" })
            {
                SaveManager.SetTutorialSeen(tutorial);
            }
            int stars = SaveManager.GetStarsEarned();
            run.Do("drag Pony1 -800 550", "wait 1", "tap PlayButton");

            // The host plays the seat taken; the three guests fill the empty ones as computer players.
            Assert.Contains("AppleJack / AI: False", run.Output);
            Assert.Equal(3, run.Output.Split('\n').Count(l => l.EndsWith("/ AI: True")));

            // The intro line, "3", "2", "1" and "GO!", then play.
            GameObject countdown = null;
            Assert.True(run.RunUntil(() => (countdown = GameObject.Find("Countdown")) != null && countdown.GetComponent<tk2dTextMesh>().text == "GO!"));
            Assert.False(GameUIManager.instance.gameStarted);
            Assert.True(run.RunUntil(() => GameUIManager.instance.gameStarted, 1.1f));
            int[] lines = new[] { "14", "15", "16", "17", "18" }.Select(n => run.Output.IndexOf("vo: applejack_" + n)).ToArray();
            Assert.True(lines[0] >= 0 && lines.Zip(lines.Skip(1), (a, b) => a < b).All(x => x));
            Assert.Equal("AppleJack", GameUIManager.instance.PonySlots[0]);
            Assert.Equal(new[] { "AppleJack", "RainbowDash", "Rarity", "TwilightSparkle" }, GameUIManager.instance.PonySlots.OrderBy(p => p));

            // The game's time runs out after 30 seconds; the ending opens the pull-out menu and the visit gives a star
            // and the host's XP.
            Assert.False(run.RunUntil(() => !GameUIManager.instance.gameStarted, 29.5f));
            Assert.True(run.RunUntil(() => !GameUIManager.instance.gameStarted, 1f));
            Ending(run);
            run.Do("wait 3");
            Assert.True(PulloutMenu.instance.open);
            Assert.Equal(stars + 1, SaveManager.GetStarsEarned());
            Assert.True(SaveManager.GetPonyXP("AppleJack") > 0f);

            // Replay loads the game again, back at its setup.
            run.Do("tap ReplayButton");
            Assert.True(run.RunUntil(() => EngineHost.LoadedScenes.Count(s => s == "AppleJack-Game") == 2, 10f));
            run.Do("wait 2");
            Assert.Equal("", GameSetupUIManager.instance.Corners[0].Pony);
            Assert.False(GameUIManager.instance.gameStarted);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void AppleJackApplesFlickedIntoTheHostsBasketScoreAndRottenOnesCostButNeverBelowZero()
    {
        using (GameRun run = ToGame("AppleJack"))
        {
            Play(run);
            // The host's basket is top-left: a rotten apple there costs nothing at zero, then two of the host's own apples
            // score. The computer players only ever take their own apples.
            tk2dUIItem apple = null;
            Func<tk2dUIItem, bool> rotten = a => a.name == "Rotten", own = a => a.name == "Apple" && a.GetComponent<PickupItem>().AssociatedPony == 0;
            foreach (Func<tk2dUIItem, bool> kind in new[] { rotten, own, own })
            {
                // A whole apple, not one shrinking away.
                Assert.True(run.RunUntil(() => (apple = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().FirstOrDefault(a => a.transform.localScale.x > 1.2f && kind(a))) != null, 20f));
                Swipe(apple, new Vector3(-300f, 300f, 0f));
                run.Do("wait 1");
            }
            Assert.Equal(2, Ending(run)[0]);
        }
    }

    [Fact]
    public void FluttershyFoodThrownAtABunnyFeedsItAndScoresForTheThrowersSeat()
    {
        using (GameRun run = ToGame("Fluttershy"))
        {
            Play(run);
            Fluttershy_GameUIManager game = Fluttershy_GameUIManager.instance;
            Fluttershy_Food fed = null;
            for (int throws = 0; throws < 20 && fed == null; throws++)
            {
                // The host's food, once it sits full size in the bucket, and a bunny in view.
                Fluttershy_Food food = null;
                Fluttershy_Bunny bunny = null;
                Assert.True(run.RunUntil(() => (food = game.Buckets[0].GetComponentInChildren<Fluttershy_Food>()) != null && food.transform.localScale.x >= 1f
                    && (bunny = UnityEngine.Object.FindObjectsOfType<Fluttershy_Bunny>().FirstOrDefault(b => Mathf.Abs(b.transform.position.x) < 800f && Mathf.Abs(b.transform.position.y) < 600f)) != null, 5f));
                EngineHost.Step();
                // Thrown ahead of the bunny: food flies 1500 units a second.
                Vector3 from = food.transform.position;
                Vector3 at = bunny.transform.position + (Vector3)bunny.rigidbody2D.velocity * (Vector3.Distance(from, bunny.transform.position) / 1500f);
                Finger(food, 10, i => Vector3.Lerp(from, at, i / 10f));
                Assert.True(food.Thrown);
                run.RunUntil(() => food == null || food.transform.parent != null, 2f);
                fed = food != null && food.transform.parent != null ? food : null;
            }
            Assert.NotNull(fed);
            Assert.NotNull(fed.transform.parent.GetComponent<Fluttershy_Bunny>());
            Assert.Contains("vo: fluttershy_19", run.Output);
            Assert.True(Ending(run)[0] > 0);
        }
    }

    [Fact]
    public void PinkiePieABurstPinataOpensItsSeatsBagToCandyAndTheGameEndsWhenAllIsBagged()
    {
        using (GameRun run = ToGame("PinkiePie"))
        {
            Play(run);
            PinkiePie_GameUIManager game = (PinkiePie_GameUIManager)GameUIManager.instance;
            for (int i = 0; i < 15; i++)
            {
                run.Do("tap Pinata1/Touch");
            }
            run.Do("wait 1");
            Assert.True(game.Pinatas[0] == null);
            tk2dUIItem[] candy = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Where(c => c.name == "Candy" && c.transform.parent == null).ToArray();
            Assert.Equal(10, candy.Length);

            // Swiped toward a seat whose piñata still hangs (bottom-right), candy comes back; toward the host's bag
            // (top-left) it goes in.
            Assert.True(game.Pinatas[3] != null);
            Vector3 place = candy[0].transform.position;
            Swipe(candy[0], new Vector3(300f, -300f, 0f));
            run.Do("wait 0.5");
            Assert.Null(candy[0].transform.parent);
            Assert.True(Vector3.Distance(place, candy[0].transform.position) < 1f);
            Swipe(candy[0], new Vector3(-300f, 300f, 0f));
            Assert.Equal(game.DropPoints[0], candy[0].transform.parent);

            // The computer players burst theirs and bag the rest into their own bags; the game ends once no candy and no
            // piñata is left.
            Assert.Equal(1, Ending(run)[0]);
            Assert.DoesNotContain(game.Pinatas, p => p != null);
        }
    }

    [Fact]
    public void PrincessCelestiaAGemHeldOnItsGlowFillsItsMeterAndSeatsScoreByTheOrderTheyFinish()
    {
        using (GameRun run = ToGame("PrincessCelestia"))
        {
            Play(run);
            PrincessCelestia_GameUIManager game = PrincessCelestia_GameUIManager.instance;
            Transform gem = game.Gems[0], glow = game.Glows[0], meter = game.Glass[0];

            // Dropped away from its glow the gem fills nothing; held on the wandering glow it fills the meter.
            Finger(gem, 10, i => glow.position + new Vector3(400f, 0f, 0f));
            run.Do("wait 1");
            Assert.Equal(0.45f, meter.localScale.x, 3);
            Finger(gem, 300, i => glow.position);
            Assert.Equal(1f, meter.localScale.x, 3);

            // The computer players steer their gems to their glows; the first to finish scores 25, then 20, 15 and 10.
            Assert.Equal(new[] { 10, 15, 20, 25 }, Ending(run).OrderBy(p => p));
        }
    }
}
