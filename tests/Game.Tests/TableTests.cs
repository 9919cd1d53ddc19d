/*
 * Exercises the party table scene by reaching it from Home through a landing, with
 * MainController's scan mode, season and player list already set. Party builds that route and
 * waits until TableTrackingData exists. Drag, Pick and Held then act on the table as a finger
 * would. Drag turns world points into screen touches through the table's camera, and Pick opens
 * the table runner and taps one of its entries. Because the item art is not in the project, some
 * tests pass an art callback that builds the child objects a dish needs before it is picked. The
 * assertions read plate slots, dish names, SaveManager seen counts and the TableTrackingData
 * counters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The party's table: seating the guests, serving, eating and drinking, gifts, the centerpiece and the visit.</summary>
public class TableTests
{
    /// <summary>A party as the scan screen makes it, through its landing (which picks the party's items) to its table.</summary>
    static GameRun Party(string landing, string table, MainController.ScanMode mode, int season, params string[] ponies)
    {
        // ToHome returns the run itself, so the call can be chained onto the constructor.
        GameRun run = new GameRun().ToHome();
        MainController.instance.scanMode = mode;
        MainController.instance.CalendarSeason = season;
        MainController.instance.CurrentPlayers = ponies.ToList();
        // The landing is loaded first and must finish opening before the table is asked for.
        MainController.instance.FadeOutToSceneParty(landing);
        Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains(landing), 10f));
        MainController.instance.FadeOutToSceneParty(table);
        // TableTrackingData being non-null is the signal that the table is ready; the wait after
        // it lets the scene settle.
        Assert.True(run.RunUntil(() => MainController.instance.TableTrackingData != null, 10f));
        run.Do("wait 1");
        return run;
    }

    static GameRun HostParty()
    {
        // A season 1 party hosted by AppleJack, with three guests.
        return Party("AppleJack-Landing", "AppleJack-Table", MainController.ScanMode.Host, 1, "AppleJack", "Rarity", "Fluttershy", "PinkiePie");
    }

    static Transform Table
    {
        get { return TableUIManager.instance.transform; }
    }

    /// <summary>
    /// Returns one entry per direct child of the named table child, in child order; a child lacking
    /// the component gives a null entry.
    /// </summary>
    static List<T> Under<T>(string child) where T : Component
    {
        return Table.Find(child).Cast<Transform>().Select(t => t.GetComponent<T>()).ToList();
    }

    /// <summary>A finger on the item, moved to a world point, held there, then lifted.</summary>
    static void Drag(Component item, Vector3 to, float hold = 0f)
    {
        // Drags work in screen space, so world points are turned into screen points through the
        // table's own camera.
        Camera cam = Table.Find("tk2dCamera").GetComponent<Camera>();
        Vector2 from = cam.WorldToScreenPoint(item.transform.position);
        tk2dUIManager.PressItem(item.GetComponent<tk2dUIItem>(), from);
        EngineHost.Step();
        // Ten frames of movement, with i/10 reaching 1 on the last frame, so the finger ends
        // exactly on the target. A target equal to the start point makes the drag a tap in place.
        for (int i = 1; i <= 10; i++)
        {
            tk2dUIManager.MoveTouch(Vector2.Lerp(from, cam.WorldToScreenPoint(to), i / 10f));
            EngineHost.Step();
        }
        // hold defaults to 0, so the finger is lifted straight away unless a test needs it held,
        // for example to pour.
        EngineHost.Run(hold);
        tk2dUIManager.ReleaseTouch();
        EngineHost.Step();
    }

    static void SeatAll()
    {
        List<StoreValues> plates = Under<StoreValues>("Plates");
        // Plate i is dropped on hotzone i, so each plate's slot matches its index.
        for (int i = 0; i < 4; i++)
        {
            Drag(plates[i], TableUIManager.instance.Hotzones[i].position);
        }
    }

    /// <summary>Picks a runner's entry. The items' art is not in the project: art gives the item the parts its art holds.</summary>
    static void Pick(GameRun run, int entry, System.Action<Transform> art = null, string opener = "AddItem")
    {
        // opener defaults to the add button; the refill test passes the emptied dish's icon
        // instead.
        run.Do("tap " + opener, "wait 1");
        Transform item = GameObject.Find("Table Runner").transform.Find("Container").GetChild(entry);
        // The art callback runs before the press, so the child objects it adds are in place when
        // the item is served.
        art?.Invoke(Held(item));
        // A press and a release 0.1 s apart make a tap on the runner entry.
        tk2dUIManager.PressItem(item.GetComponent<tk2dUIItem>(), Vector2.zero);
        run.Do("wait 0.1");
        tk2dUIManager.ReleaseTouch();
        run.Do("wait 2");
    }

    /// <summary>The item a dish holds, and what each dish on the table holds.</summary>
    static Transform Held(Transform dish)
    {
        // Item objects are told apart by an underscore in their name, as in Common_Food-01. First
        // throws if a dish has no such child.
        return dish.Cast<Transform>().First(c => c.name.Contains("_"));
    }

    static IEnumerable<string> Dishes()
    {
        // Lists the held item's name for each dish, in the order of the Food children.
        return Table.Find("Food").Cast<Transform>().Select(d => Held(d).name);
    }

    static int Tracked(string key)
    {
        // The indexer throws if the key was never tracked, which fails the test.
        return MainController.instance.TableTrackingData[key];
    }

    [Fact]
    public void HostSeatsEachGuestWhereHisPlateIsDropped()
    {
        using (GameRun run = HostParty())
        {
            List<StoreValues> plates = Under<StoreValues>("Plates");
            // Plates follow the CurrentPlayers order set in HostParty.
            Assert.Equal(new[] { "AppleJack", "Rarity", "Fluttershy", "PinkiePie" }, plates.Select(p => p.Pony));
            // The last guest's plate goes to the top left seat, the host's to the bottom right.
            Drag(plates[3], new Vector3(-690f, 380f, 0f));
            Drag(plates[1], new Vector3(700f, 400f, 0f));
            Drag(plates[2], new Vector3(-700f, -400f, 0f));
            // With three plates seated, the runner has still not opened.
            Assert.Null(GameObject.Find("Table Runner"));
            Drag(plates[0], new Vector3(700f, -400f, 0f));
            run.Do("wait 1");
            // The drop points give the slots {3, 1, 2, 0} for plates 0 to 3.
            Assert.Equal(new[] { 3, 1, 2, 0 }, plates.Select(p => p.Slot));
            // A seated plate snaps to its seat, and here the host's seat is exactly where it was
            // dropped.
            Assert.Equal(new Vector3(700f, -400f, 0f), plates[0].transform.position);
            // Seated, the add button opens the runner.
            run.Do("tap AddItem", "wait 1");
            Assert.NotNull(GameObject.Find("Table Runner"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void APlateDroppedAwayFromTheSeatsGoesBackToThePile()
    {
        using (GameRun run = HostParty())
        {
            StoreValues plate = Under<StoreValues>("Plates")[0];
            Vector3 pile = plate.transform.position;
            // (0, 300) is near the top middle, away from every seat, so the plate returns to where
            // it started.
            Drag(plate, new Vector3(0f, 300f, 0f));
            run.Do("wait 1");
            Assert.Equal(pile, plate.transform.position);
            // It can still be seated, and nothing opens the runner before all four are.
            Drag(plate, new Vector3(-700f, 400f, 0f));
            // With only one plate seated, tapping the add button gives applejack_03 in the output
            // and no runner.
            run.Do("tap AddItem", "wait 1");
            Assert.Equal(TableUIManager.instance.Hotzones[0].position, plate.transform.position);
            Assert.Contains("applejack_03", run.Output);
            Assert.Null(GameObject.Find("Table Runner"));
            // A seat already taken does not take a second plate.
            StoreValues second = Under<StoreValues>("Plates")[1];
            Vector3 secondPile = second.transform.position;
            // The second plate is dropped on the seat the first one already holds, so it goes back
            // to its own starting spot.
            Drag(second, new Vector3(-700f, 400f, 0f));
            run.Do("wait 1");
            Assert.Equal(secondPile, second.transform.position);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void AJoinedPartyFindsTheTableSetWithTheSavedPartysItems()
    {
        using (GameRun run = Party("Rarity-Landing_Season2", "Rarity-Table_Season2", MainController.ScanMode.Join, 2, "Rarity", "AppleJack", "Fluttershy", "PinkiePie"))
        {
            List<StoreValues> plates = Under<StoreValues>("Plates");
            // In Join mode the plates are already seated in list order and sit on their hotzones,
            // which are hidden.
            Assert.Equal(new[] { 0, 1, 2, 3 }, plates.Select(p => p.Slot));
            Assert.Equal(TableUIManager.instance.Hotzones.Select(h => h.position), plates.Select(p => p.transform.position));
            Assert.All(TableUIManager.instance.Hotzones, h => Assert.False(h.gameObject.activeSelf));
            // The served dishes are the first two season 2 foods followed by the first two season
            // 2 drinks, and each is marked seen once.
            string[] served = SaveManager.FoodItems_Season2.Take(2).Concat(SaveManager.DrinkItems_Season2.Take(2)).ToArray();
            Assert.Equal(served, Dishes());
            Assert.All(served, item => Assert.Equal(1, SaveManager.GetItemSeen(item)));
            Assert.All(Under<Cups>("Cups"), c => Assert.True(c.gameObject.activeSelf));
            Assert.All(Under<Gifts>("Gifts"), g => Assert.True(g.gameObject.activeSelf));
            // A joined party starts with the centerpiece up and partyStarted set, and with no add
            // button.
            Assert.True(TableUIManager.instance.Centerpiece.activeSelf && TableUIManager.instance.partyStarted);
            Assert.False(TableUIManager.instance.AddItem.gameObject.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void ServingOffersFoodThenDrinksBringsCupsAndGiftsAndMarksEachSeen()
    {
        using (GameRun run = HostParty())
        {
            SeatAll();
            string[] kinds = new string[4];
            for (int pick = 0; pick < 4; pick++)
            {
                run.Do("tap AddItem", "wait 1");
                // Splitting on '_' and '-' and taking index 1 gives the kind: Common_Food-01 gives
                // "Food".
                kinds[pick] = Held(GameObject.Find("Table Runner").transform.Find("Container").GetChild(0)).name.Split('_', '-')[1];
                // The check runs after the runner opens for the next pick, so Cup1 is up only from
                // the fourth opening, once the third pick has served the first drink.
                Assert.Equal(pick == 3, Table.Find("Cups/Cup1").gameObject.activeSelf);
                Assert.False(Table.Find("Gifts/Gift1").gameObject.activeSelf);
                // Serves the runner's first entry each time.
                run.Do("tap Container/FoodItem", "wait 2");
            }
            Assert.Equal(new[] { "Food", "Food", "Drinks", "Drinks" }, kinds);
            Assert.True(Table.Find("Gifts/Gift1").gameObject.activeSelf);
            Assert.True(TableUIManager.instance.partyStarted);
            // The add button is gone; each dish holds its pick, seen once.
            Assert.False(TableUIManager.instance.AddItem.gameObject.activeSelf);
            Assert.Equal(new[] { "Common_Food-01", "Common_Food-01", "Common_Drinks-01", "Common_Drinks-01" },
                Dishes());
            // Common_Food-01 was served twice, so it has been seen twice.
            Assert.Equal(2, SaveManager.GetItemSeen("Common_Food-01"));

            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void FoodIsEatenBiteByBiteAndPouredDrinksAreSipped()
    {
        using (GameRun run = HostParty())
        {
            SeatAll();
            for (int pick = 0; pick < 4; pick++)
            {
                // pick % 2 alternates the entries 0, 1, 0, 1.
                Pick(run, pick % 2);
            }
            run.Do("wait 2");

            // Dropped on the top left guest's plate, the food is his: four bites eat it.
            Transform dish = Table.Find("Food").GetChild(0);
            Vector3 place = dish.position;
            // The part that can be eaten is the dish's child named "Food".
            FoodItem cupcake = dish.GetComponentsInChildren<FoodItem>().First(f => f.name == "Food");
            StoreValues plate = Under<StoreValues>("Plates").First(p => p.Slot == 0);
            // Dropped on the slot 0 plate, the food is reparented to the plate and the plate's
            // Capacity becomes 1.
            Drag(cupcake, plate.transform.position);
            Assert.Equal(plate.transform, cupcake.transform.parent);
            Assert.Equal(1, plate.Capacity);
            // A guest with food on his plate does not ask for some.
            int said = run.Output.Length;
            run.Do("wait 16");
            Assert.DoesNotContain("applejack_06", run.Output.Substring(said));
            // Each in-place drag acts as a tap, and four of them eat the food, which destroys it
            // and sets Capacity back to 0.
            for (int bite = 1; bite <= 4; bite++)
            {
                Drag(cupcake, cupcake.transform.position);
            }
            run.Do("wait 0.1");
            // Unity's == null is true for a destroyed object, even though the reference itself
            // remains.
            Assert.True(cupcake == null);
            Assert.Equal(0, plate.Capacity);
            // The key is spelt "Food Eatten", as the scene tracks it.
            Assert.Equal(1, Tracked("Food Eatten"));

            // The emptied dish offers a refill; the new dish takes the old one's place, and the food served again is
            // seen twice.
            Pick(run, 1, null, "Food/FoodItem/Icon");
            Assert.Equal(1, Tracked("Food Refills"));
            Assert.Equal(2, SaveManager.GetItemSeen("Common_Food-02"));
            Assert.True(dish == null);
            // The old dish is destroyed, and the new one is the fourth Food child, standing where
            // the old one stood.
            Assert.Equal(place, Table.Find("Food").GetChild(3).position);

            // Held over a cup, the pitcher fills it; three sips empty it, and an empty cup is not sipped.
            FoodItem pitcher = Table.GetComponentsInChildren<FoodItem>().First(f => f.name == "Pitcher");
            Cups cup = Table.Find("Cups/Cup1").GetComponent<Cups>();
            // The pitcher is held 2 s over the cup; a single pour fills it and counts one drink
            // tap.
            Drag(pitcher, cup.transform.position, 2f);
            Assert.True(cup.CheckFull());
            Assert.Equal(1, Tracked("Drink Taps"));
            // Four taps on Cup1 give three counted sips: a full cup holds three, and the tap on an
            // empty cup is not counted.
            run.Do("tap Cup1", "tap Cup1", "tap Cup1", "tap Cup1");
            Assert.Equal(3, Tracked("Cup Taps"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void APieIsCutTwiceCrosswiseBeforeItsQuartersCanBeTaken()
    {
        using (GameRun run = HostParty())
        {
            SeatAll();
            // The art callback builds a pie: the FoodSplit, tk2dUIItem and Collider components,
            // plus four quarters, each with FoodItem and tk2dUIItem.
            Pick(run, 0, item =>
            {
                item.gameObject.AddComponent<FoodSplit>();
                item.gameObject.AddComponent<tk2dUIItem>();
                item.gameObject.AddComponent<Collider>();
                foreach (string quarter in new[] { "TLFood", "TRFood", "BLFood", "BRFood" })
                {
                    EngineHost.SceneChild(item.gameObject, quarter, typeof(FoodItem), typeof(tk2dUIItem));
                }
            });
            Pick(run, 1);
            Pick(run, 0);
            Pick(run, 1);
            run.Do("wait 2");
            FoodSplit pie = Table.GetComponentInChildren<FoodSplit>();
            FoodItem quarter = pie.transform.Find("TLFood").GetComponent<FoodItem>();
            Vector3 at = pie.transform.position;
            // A tap cuts across; a swipe along that cut is refused; one across it (100 pixels) quarters the pie.
            Drag(pie, at);
            Drag(pie, at + new Vector3(300f, 0f, 0f));
            run.Do("wait 1");
            Assert.Equal(FoodItem.FoodStatus.None, quarter.status);
            // A vertical swipe destroys the pie and makes each quarter draggable as food.
            Drag(pie, at + new Vector3(0f, 300f, 0f));
            run.Do("wait 1");
            Assert.True(pie == null);
            Assert.Equal(FoodItem.FoodStatus.EdibleDrag, quarter.status);
            StoreValues plate = Under<StoreValues>("Plates")[2];
            // Once cut, a quarter can be dropped on a plate like any other food; here it goes on
            // the third plate.
            Drag(quarter, plate.transform.position);
            Assert.Equal(plate.transform, quarter.transform.parent);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void ALadlefulDoesNotFillACupButTheNextDoes()
    {
        using (GameRun run = HostParty())
        {
            SeatAll();
            Pick(run, 0);
            Pick(run, 1);
            Pick(run, 0, item =>
            {
                EngineHost.SceneChild(item.gameObject, "Bowl");
                // The status is set to PourLadel by hand so that the ladle can pour.
                EngineHost.SceneChild(item.gameObject, "Ladle", typeof(FoodItem), typeof(tk2dUIItem)).GetComponent<FoodItem>().status = FoodItem.FoodStatus.PourLadel;
            });
            Pick(run, 1);
            run.Do("wait 2");
            FoodItem ladle = Table.GetComponentsInChildren<FoodItem>().First(f => f.name == "Ladle");
            Cups cup = Table.Find("Cups/Cup1").GetComponent<Cups>();
            // The finger holds the ladle 80 right of and 70 above where it pours.
            Vector3 over = cup.transform.position + new Vector3(80f, 70f, 0f);
            // After the first 3 s hold the cup is not yet full and the ladle's Liquid is hidden; a
            // second hold fills the cup. Both pours count, giving 2 drink taps.
            Drag(ladle, over, 3f);
            Assert.False(cup.CheckFull());
            Assert.False(ladle.transform.Find("Liquid").gameObject.activeSelf);
            run.Do("wait 1");
            Drag(ladle, over, 3f);
            Assert.True(cup.CheckFull());
            Assert.Equal(2, Tracked("Drink Taps"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void GiftsShowOnTheirTimersAndATapRevealsTheFavor()
    {
        using (GameRun run = Party("AppleJack-Landing", "AppleJack-Table", MainController.ScanMode.Join, 1, "AppleJack", "Rarity", "Fluttershy", "PinkiePie"))
        {
            Gifts box = Table.Find("Gifts/Gift2").GetComponent<Gifts>();
            // Gift2 holds FavorItems[1].
            string favor = SaveManager.FavorItems[1];
            // The second box shows after 10 to 14 seconds; until then a tap does nothing.
            run.Do("tap Gift2");
            Assert.Equal(0, SaveManager.GetItemSeen(favor));
            // Waiting 14 s covers the longest delay before the box shows, so this tap opens it and
            // shows the favor item at full scale.
            run.Do("wait 14", "tap Gift2", "wait 1");
            Assert.Equal(favor, box.transform.Find("FavorItem").GetChild(0).name);
            Assert.Equal(Vector3.one, box.transform.Find("FavorItem").localScale);
            Assert.Equal(1, SaveManager.GetItemSeen(favor));
            // Opened, the box takes no more taps; its favour plays when tapped, and the tap is counted.
            run.Do("tap Gift2", "tap " + favor);
            Assert.Equal(1, SaveManager.GetItemSeen(favor));
            Assert.Equal(1, Tracked("Favor Taps"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void CenterpieceTapsAreCountedAndReportedWhenPlayGoesHome()
    {
        using (GameRun run = Party("TwilightSparkle-Landing", "TwilightSparkle-Table", MainController.ScanMode.Join, 1, "TwilightSparkle", "Rarity", "Fluttershy", "PinkiePie"))
        {
            run.Do("tap Centerpiece", "tap Centerpiece");
            // Both taps are counted, and one of them plays a Twilight centerpiece sound.
            Assert.Equal(2, Tracked("Centerpiece Taps"));
            Assert.Contains("sfx_centertable_twilight_02", run.Output);
            run.Do("tap PlayButton", "wait 5");
            Assert.Equal("Home", MainController.instance.loadedScene);
            // When play returns Home the report is written, and two taps still fall in the 0-5
            // bucket.
            Assert.Contains("Table Interactions {Food Eatten=0-5 Eatten, Food Refilled=0-5 Refills, Drink Taps=0-5 Taps, Cup Taps=0-5 Taps, Centerpiece Taps=0-5 Taps", run.Output);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void AfterAMinuteTheVisitCountsAndTheMenuOpens()
    {
        using (GameRun run = HostParty())
        {
            // The pull-out menu's tab cannot be tapped before the visit counts.
            Assert.True(PulloutMenu.instance.TabButton.collider.enabled == false);
            // After 55 s of waiting the visit has not yet counted; by 60 s it has, the menu is
            // open and Table is recorded as visited.
            run.Do("wait 55");
            Assert.False(TableUIManager.instance.DidVisit);
            run.Do("wait 5");
            Assert.True(TableUIManager.instance.DidVisit);
            Assert.True(PulloutMenu.instance.open);
            Assert.Contains("Table", MainController.instance.PartyLocationsVisited);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void AGemHeldOnTheGenericCenterpieceCountsOneTap()
    {
        using (GameRun run = Party("Generic-Landing", "Generic-Table", MainController.ScanMode.Join, 1, "Trixie", "Rarity", "Fluttershy", "PinkiePie"))
        {
            Transform gem = Table.Find("Centerpiece/Gems/Gem3");
            // A gem is held in place for 1 s on the generic centerpiece; this counts one tap and
            // plays a generic centerpiece sound.
            Drag(gem, gem.position, 1f);
            Assert.Equal(1, Tracked("Centerpiece Taps"));
            Assert.Contains("sfx_centertable_generic_08b", run.Output);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
