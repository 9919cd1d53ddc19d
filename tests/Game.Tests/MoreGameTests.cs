using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The party games of RainbowDash, Rarity, TwilightSparkle and the generic hosts, each played to its ending
/// from the party's Game button, with the host in the first seat and computer players in the others.</summary>
public class MoreGameTests
{
    /// <summary>A party of the host and three guests, as the scan screen sets it, sent to the game as the pull-out
    /// menu's Game button does; the host drags their icon onto the first seat and taps Play.</summary>
    static void Play(GameRun run, string scene, string host)
    {
        run.ToHome();
        MainController.instance.CurrentPlayers = new List<string> { host, "AppleJack", "Fluttershy", "PinkiePie" };
        MainController.instance.CalendarSeason = 1;
        MainController.instance.FadeOutToSceneParty(scene);
        Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains(scene)), scene + " loads");
        Vector3 seat = GameSetupUIManager.instance.Corners[0].transform.position;
        run.Do("wait 2", "drag Pony1 " + seat.x + " " + seat.y, "wait 1", "tap PlayButton");
        Assert.True(run.RunUntil(() => GameUIManager.instance.gameStarted, 30f), "the countdown starts the game");
    }

    /// <summary>Plays on to the ending and answers the winner it shows: the one seated player whose winning line plays.</summary>
    static string Winner(GameRun run)
    {
        Assert.True(run.RunUntil(() => GameUIManager.instance.DidVisit, 300f), "the game ends");
        run.Do("wait 1");
        Assert.Empty(EngineHost.Errors);
        return Assert.Single(GameUIManager.instance.PonySlots, p => run.Output.Contains(p.ToLower() + "_23"));
    }

    static int Count(GameRun run, string text)
    {
        return Regex.Matches(run.Output, Regex.Escape(text)).Count;
    }

    [Fact]
    public void RainbowDashCloudPopsRivalsBalloonsUntilOneSeatHasAny()
    {
        using (GameRun run = new GameRun())
        {
            Play(run, "RainbowDash-Game", "RainbowDash");
            RainbowDash_GameUIManager game = RainbowDash_GameUIManager.instance;
            string winner = Winner(run);
            Assert.Equal(game.PonySlots[Assert.Single(game.Hitboxes, h => h.BalloonsLeft > 0).Slot], winner);
        }
    }

    /// <summary>Each needle takes a stitch in its own path's time (0.1 s for the longest path of 12, 0.05 s for the
    /// paths of 6); the host taps their needle through its path, computer players theirs.</summary>
    [Fact]
    public void RarityNeedlesStitchTheDesignEachAtItsOwnPace()
    {
        using (GameRun run = new GameRun())
        {
            Play(run, "Rarity-Game", "Rarity");
            Rarity_Needle[] needles = ((Rarity_GameUIManager)GameUIManager.instance).Needles.Select(n => n.GetComponent<Rarity_Needle>()).ToArray();
            float[] left = new float[4];
            float[] arrived = new float[4];
            Assert.True(run.RunUntil(() =>
            {
                for (int i = 1; i < 4; i++)
                {
                    if (left[i] == 0f && needles[i].isEnabled && needles[i].transform.position != needles[i].HomePos)
                    {
                        left[i] = Time.time;
                    }
                    if (arrived[i] == 0f && needles[i].CurrentPath > 0)
                    {
                        arrived[i] = Time.time;
                    }
                }
                return arrived.Skip(1).All(t => t > 0f);
            }));
            for (int taps = 0; taps < 30 && needles[0].CurrentPath < 6; taps++)
            {
                run.Do("tap Needle1", "wait 0.2");
            }
            Winner(run);
            Assert.All(needles, n => Assert.False(n.isEnabled));
            for (int i = 1; i < 4; i++)
            {
                Assert.InRange(arrived[i] - left[i], needles[i].CurrentPath / 12f * 0.1f - 0.025f, needles[i].CurrentPath / 12f * 0.1f + 0.025f);
            }
        }
    }

    [Fact]
    public void TwilightSparkleKeysOpenBooksUntilAShelfHoldsFive()
    {
        using (GameRun run = new GameRun())
        {
            Play(run, "TwilightSparkle-Game", "TwilightSparkle");
            TwilightSparkle_GameUIManager game = (TwilightSparkle_GameUIManager)GameUIManager.instance;
            string winner = Winner(run);
            Transform shelf = Assert.Single(game.Shelves, s => s.Find("Glow").gameObject.activeSelf);
            Assert.Equal(game.PonySlots[System.Array.IndexOf(game.Shelves, shelf)], winner);
            Assert.Equal(5, shelf.Cast<Transform>().Count(b => b.name.StartsWith("Book") && b.gameObject.activeSelf));
        }
    }

    /// <summary>Computer players (accuracy 30% to 60%) tap the current gem when they mean to hit and another gem when
    /// they mean to miss, so at most 60% of their taps pull.</summary>
    [Fact]
    public void GenericGemTugOfWarEndsWithComputerPlayersHittingAtTheirAccuracy()
    {
        using (GameRun run = new GameRun())
        {
            Play(run, "Generic-Game", "Trixie");
            Winner(run);
            int right = Count(run, "sfx_games_generic_01");
            int wrong = Count(run, "sfx_games_generic_05");
            Assert.InRange(right / (float)(right + wrong), 0.3f, 0.6f);
        }
    }

    [Fact]
    public void GenericSeason3MusicGameEndsWithTheTrack()
    {
        using (GameRun run = new GameRun())
        {
            Play(run, "Generic-Game_Season3", "Trixie");
            Winner(run);
            Assert.Contains("trixie_14-s3g1", run.Output);
        }
    }

    /// <summary>Icing a waffle squirts the waffle sound, a cookie the cookie sound.</summary>
    [Fact]
    public void GenericSeason3TreatsGameEndsWithTheClock()
    {
        using (GameRun run = new GameRun())
        {
            Play(run, "Generic-Game2_Season3", "Trixie");
            Winner(run);
            Assert.Contains("trixie_14-s3g2", run.Output);
            Assert.True(Count(run, "squirt-waffle") > 0 && Count(run, "squirt-cookie") > 0);
        }
    }
}
