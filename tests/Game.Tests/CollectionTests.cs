/*
 * Drives the game through its scripted commands ("tap", "wait", "press") into the collection
 * screen, the credits screen and the animator example, then checks scene objects, the run's output
 * and EngineHost's error list. Open reaches Home first and runs the optional save-data setup
 * before fading to the screen, so the screen sees that data when it opens. Each test ends by
 * asserting that no errors were logged. Waits between commands give scene loads and page changes
 * time to finish before anything is checked.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The collection ("Goodies"), the credits, and the animator's example screen.</summary>
public class CollectionTests
{
    /// <summary>From the start to Home, then on to a screen as Home's button does.</summary>
    static GameRun Open(string scene, System.Action before = null)
    {
        GameRun run = new GameRun();
        run.ToHome();
        // Runs after Home is reached and before the fade, so any save data set here is already in
        // place when the target screen opens.
        before?.Invoke();
        MainController.instance.FadeOutToScene(scene);
        // RunUntil reports whether the scene ever opened, so a screen that never loads fails here
        // and not at a later, less clear check.
        Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains(scene)));
        // Gives the new scene time to finish opening before the test looks at it.
        run.Do("wait 2");
        return run;
    }

    /// <summary>
    /// Looked up on each use, so a reloaded screen is found anew; it is null when the screen is not
    /// open.
    /// </summary>
    static GoodiesUIManager Goodies
    {
        get { return Object.FindObjectOfType<GoodiesUIManager>(); }
    }

    /// <summary>
    /// Throws if the row does not exist, so checks for an absent row call GameObject.Find directly
    /// instead.
    /// </summary>
    static Transform Row(string item)
    {
        return GameObject.Find("Trunk/Trunk/" + item).transform;
    }

    [Fact]
    public void GoodiesShowsEachCharactersPageWithLevelSeenCountsAndLockedItemsDimmed()
    {
        using (GameRun run = Open("Goodies", () =>
        {
            SaveManager.SetPonyLevel("AppleJack", 3, false);
            SaveManager.SetPonyXP("AppleJack", 0.5f, false);
            SaveManager.SetItemUnlocked("AppleJack_Food-01");
            SaveManager.SetItemSeen("AppleJack", "AppleJack_Food-01", 5, false);
            SaveManager.SetItemSeen("AppleJack", "AppleJack_Drinks-01", 150, false);
        }))
        {
            // The first page, before any tab, is the shared page: its title is shown and the level
            // bar is hidden.
            Assert.Equal("PARTY GOODIES", Goodies.LevelText.text);
            Assert.False(Goodies.Bar.gameObject.activeSelf);

            // The wait of 1 s is longer than the 0.75 s page change, so the character's page is
            // fully shown.
            run.Do("tap RightTabButton", "wait 1");
            Assert.Equal("APPLEJACK", Goodies.LevelText.text);
            Assert.Equal("3", GameObject.Find("Bar/Level/Text").GetComponent<tk2dTextMesh>().text);
            // The XP of 0.5 set above appears as the fill's x scale, compared to 3 decimal places.
            Assert.Equal(0.5f, Goodies.Bar.Fill.transform.localScale.x, 3);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), GameObject.Find("Container/AppleJack").GetComponent<tk2dSprite>().color);
            // A seen count of 5 is written on the row's counter.
            Assert.Equal("5", Row("AppleJack_Food-01").Find("BG/Counter/Text").GetComponent<tk2dTextMesh>().text);
            Assert.Equal(Color.white, Row("AppleJack_Food-01").Find("Item").GetComponent<tk2dSprite>().color);
            // Food-02 was never unlocked, so it is drawn as a half-transparent black shape.
            Assert.Equal(new Color(0f, 0f, 0f, 0.5f), Row("AppleJack_Food-02").Find("Item").GetComponent<tk2dSprite>().color);
            // A seen count of 150 shows the star in place of the number.
            Assert.True(Row("AppleJack_Drinks-01").Find("BG/Counter/Star").gameObject.activeSelf);
            Assert.False(Row("AppleJack_Drinks-01").Find("BG/Counter/Text").gameObject.activeSelf);

            // A gem plays the pop at its own pitch, and sparkles.
            run.Do("tap Gem3", "wait 0.2");
            Assert.Equal(0.5f, SoundManager.soundObject.Find("sfx12_icon_pop").audio.pitch);
            Assert.True(GameObject.Find("Gem3/Sparkle").transform.localScale.x > 0f);

            // Tapping another character's icon swaps the page, and the old character's rows are
            // removed.
            run.Do("tap Container/Trixie", "wait 1");
            Assert.Equal("TRIXIE", Goodies.LevelText.text);
            Assert.NotNull(GameObject.Find("Trunk/Trunk/Trixie_Food-01"));
            Assert.Null(GameObject.Find("Trunk/Trunk/AppleJack_Food-01"));

            run.Do("tap HomeButton", "wait 3");
            Assert.Contains("Home", EngineHost.OpenScenes);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void GoodiesOpensOnceAtTheLastCharacterSeenWithItsIconScrolledIntoView()
    {
        // Opening on the last character seen also clears LastSeenCharacter, so the next visit
        // starts on the shared page, as the second trip checks.
        using (GameRun run = Open("Goodies", () => SaveManager.SetPonyUnlocked("Trixie", 0, true)))
        {
            Assert.Equal("TRIXIE", Goodies.LevelText.text);
            Transform icon = GameObject.Find("Container/Trixie").transform;
            // The icon sits half an icon's spacing from the row's left edge.
            Assert.Equal(Goodies.scrollOffset / 2f, icon.localPosition.x + icon.parent.localPosition.x, 1);
            Assert.Equal("", SaveManager.LastSeenCharacter);

            run.Do("tap HomeButton", "wait 3", "tap GoodiesButton", "wait 3");
            Assert.Equal("PARTY GOODIES", Goodies.LevelText.text);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void TabsWrapRoundAndIgnoreTapsUntilThePageHasChanged()
    {
        using (GameRun run = Open("Goodies"))
        {
            // Left from the first page wraps round to the last one.
            run.Do("tap LeftTabButton");
            Assert.Equal("WildFlower", Goodies.currentPageName);
            // Until the old page has gone (0.75 s), the tabs and icons do nothing.
            run.Do("tap RightTabButton", "tap Container/Trixie");
            Assert.Equal("WildFlower", Goodies.currentPageName);
            // After the wait, right from the last page wraps round to the first.
            run.Do("wait 1", "tap RightTabButton");
            Assert.Equal("Common", Goodies.currentPageName);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void AtMaxLevelTheStarReplacesTheLevelAndTheBarIsFull()
    {
        using (GameRun run = Open("Goodies", () =>
        {
            // The level is set to the character's maximum from CharacterMaxLevels.
            SaveManager.SetPonyLevel("AppleJack", SaveManager.CharacterMaxLevels["AppleJack"], false);
            SaveManager.SetItemSeen("AppleJack", "AppleJack_Food-01", 1, false);
        }))
        {
            run.Do("tap RightTabButton", "wait 1");
            Assert.NotNull(GameObject.Find("Bar/Level/Star"));
            Assert.Null(GameObject.Find("Bar/Level/Text"));
            Assert.Equal(1f, Goodies.Bar.Fill.transform.localScale.x, 3);
            // A count of one shows no counter.
            Assert.False(Row("AppleJack_Food-01").Find("BG/Counter/Text").gameObject.activeSelf);
            Assert.False(Row("AppleJack_Food-01").Find("BG/Counter").renderer.enabled);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void FavoursShowWhenSeenAsShakingBoxesWhenOnlyUnlockedAndDimmedWhenLocked()
    {
        using (GameRun run = Open("Goodies", () =>
        {
            SaveManager.SetItemUnlocked("AppleJack_Favors-01");
            SaveManager.SetItemSeen("AppleJack", "AppleJack_Favors-01", 3, false);
            SaveManager.SetItemUnlocked("AppleJack_Favors-02");
        }))
        {
            run.Do("tap RightTabButton", "wait 1");
            // A seen favour shows its item with no box; an unlocked but unseen one keeps its box
            // and has no item.
            Assert.Null(GameObject.Find("AppleJack_Favors-01/Mystery"));
            Assert.Null(GameObject.Find("AppleJack_Favors-02/Item"));
            Assert.Equal(new Color(0f, 0f, 0f, 0.5f), GameObject.Find("AppleJack_Favors-03/Mystery").GetComponent<tk2dSprite>().color);

            // An unlocked box shakes and sounds (the box, then the favour inside); a locked one does nothing.
            run.Do("tap AppleJack_Favors-02/Mystery", "wait 0.2", "tap AppleJack_Favors-03/Mystery");
            // A shaking box is rotated about z, while the locked box keeps no rotation at all.
            Assert.NotEqual(0f, GameObject.Find("AppleJack_Favors-02/Mystery").transform.localRotation.eulerAngles.z);
            Assert.Equal(Quaternion.identity, GameObject.Find("AppleJack_Favors-03/Mystery").transform.localRotation);
            // The log line names the sound the box asked for, which is how the test sees which
            // sound was played.
            Assert.Contains("Cannot find sound: SFX/AppleJack/sfx_applejack_favors_02", run.Output);
            Assert.Contains("Calling Tutorial: spike_23", run.Output);

            // A favour shown plays when tapped.
            run.Do("tap AppleJack_Favors-01/Item");
            Assert.Contains("Cannot find sound: SFX/AppleJack/sfx_applejack_favors_01", run.Output);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void CreditsTabsShowTheirPageAndTheLinksOpenTheirAddresses()
    {
        using (GameRun run = Open("Credits"))
        {
            CreditsUIManager credits = Object.FindObjectOfType<CreditsUIManager>();
            // Only one content page is active at a time; the link tab shows the second.
            Assert.Equal(new[] { true, false, false }, credits.Contents.Select(c => c.activeSelf));
            run.Do("tap Tab3/Header");
            Assert.Equal(new[] { false, false, true }, credits.Contents.Select(c => c.activeSelf));
            run.Do("tap Tab1/Header", "tap LinkTab");
            Assert.Equal(new[] { false, true, false }, credits.Contents.Select(c => c.activeSelf));

            // The privacy link opens in a web view and the terms link as a plain URL, each told
            // apart by its output line.
            run.Do("tap PrivacyLink", "tap TermsLink");
            Assert.Contains("web view: https://www.example.com/privacy", run.Output);
            Assert.Contains("open url: https://www.example.com/terms", run.Output);

            run.Do("tap HomeButton", "wait 3");
            Assert.Contains("Home", EngineHost.OpenScenes);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void ExampleScreenWorksTheAnimatorsLeftToRightAndNextGoesOnToTitle()
    {
        // Starts straight at the example scene rather than at the game's start.
        using (GameRun run = new GameRun(firstScene: "FateExample"))
        {
            run.Do("wait 1");
            FateAnimator bird = GameObject.Find("Bird").GetComponent<FateAnimator>();
            Assert.Contains("HandleTrigger: Bird : Idle : Blink", run.Output);
            // Filtering keeps the labels' drawing order, so the columns run in this order from
            // left to right.
            Assert.Equal(new[] { "Bird", "Star", "Flag" }, GUI.LastLabels.Where(l => l == "Bird" || l == "Star" || l == "Flag"));

            // The first column is the leftmost animator.
            run.Do("press Hide", "press Pause");
            Assert.False(bird.visible);
            Assert.False(bird.IsPlaying());
            run.Do("press Show", "press Resume", "press Once", "wait 1");
            Assert.True(bird.visible);
            Assert.Contains("HandleComplete: Bird : Idle", run.Output);

            // Set shows the sequence's first frame and holds it.
            run.Do("press Set", "wait 0.5");
            Assert.Equal("Jump", bird.currentSequence.name);
            Assert.False(bird.IsPlaying());

            // Next loads Init at once, which then goes on to Title by itself.
            run.Do("press Next >>");
            Assert.Equal("Init", Application.loadedLevelName);
            Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void PrevLoadsTheSceneBeforeTheExampleAndGoesOnToTitle()
    {
        using (GameRun run = new GameRun(firstScene: "FateExample"))
        {
            // Prev loads Start, which then goes on to Title.
            run.Do("wait 0.1", "press << Prev");
            Assert.Equal("Start", Application.loadedLevelName);
            Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
            Assert.Empty(EngineHost.Errors);
        }
    }
}
