/*
 * Drives the game through GameHost.Execute text commands (click, press, axis, frames) and then
 * checks inventory counts, scene objects and the messages in GameHost.State(). NewGame gives each
 * test the list of exceptions that StartTests.Boot collects, and most tests end by asserting that
 * list is empty. Give and Count read and write InventoryDB by the AllItems value. LookAt aims the
 * camera's placing ray, and Foundations picks out the matrix parts already placed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameCook;
using GameItems;
using UnityEngine;
using Xunit;

// Crafting, placing, cooking, the campfire and sleeping (jobs J16-J20), run in GameScene as the scene table builds it: a
// workbench, a campfire, a cooking pot and a bed near the player.
public class BuildingTests
{
    // Boot, New Game into GameScene, continued (the new game's cutscene hides the player); the exceptions logged from then on.
    static List<string> NewGame()
    {
        var exceptions = StartTests.Boot();
        Run("frames 20\nclick LevelLoader.NewGame GameScene\nframes 100\nclick LevelLoader.LoadLevelUnstatic GameScene\nframes 100");
        return exceptions;
    }

    /// <summary>
    /// Each line runs as its own command, in order, and every command writes to the same writer, so
    /// the text returned is the output of the whole script.
    /// </summary>
    static string Run(string commands)
    {
        var output = new StringWriter();
        foreach (string line in commands.Split('\n')) GameHost.Execute(line, output);
        return output.ToString();
    }

    static int Count(AllItems item)
    {
        return InventoryDB.inventoryDB.GetRecord((int)item).count;
    }

    static void Give(AllItems item, int count)
    {
        InventoryDB.inventoryDB.AddItem((int)item, count, true);
    }

    // The player stands 5 south of the point, looking at it from head height (the camera's ray aims the placing).
    static void LookAt(Vector3 point)
    {
        // The player ends up 5 south of the point and faces +z with the identity rotation, so he
        // looks toward it. For example, point (20, 0, 10) puts him at (20, 0, 5) and the camera's
        // parent at (20, 1.6, 5).
        PlayerStats.instance.transform.position = new Vector3(point.x, 0f, point.z - 5f);
        PlayerStats.instance.transform.rotation = Quaternion.identity;
        Camera.main.transform.parent.position = PlayerStats.instance.transform.position + new Vector3(0f, 1.6f, 0f);   // the axis, that follows him
        Camera.main.transform.LookAt(point);
    }

    static PlaceItem[] Foundations()
    {
        // Leaves out inactive parts and the object still being placed, which is also a matrix
        // part, so Single() only matches foundations that were accepted.
        return Object.FindObjectsOfType<PlaceItem>().Where(p => p.isMatrixPart && p.gameObject.activeInHierarchy && p.gameObject != PlacingItemSystem.Instance.placingItem).ToArray();
    }

    [Fact]
    public void FoundationsPlacedSideBySideHideTheirSharedWallsAndTheGridIsSavedAndLoaded()
    {
        var exceptions = NewGame();
        Give(AllItems.WoodenFoundation, 3);

        LookAt(new Vector3(20f, 0f, 10f));
        // The frames let the placing object follow the camera ray before it is accepted. The next
        // two accepts reuse this placing with no new Place command.
        Run("click PlacingItemSystem.Place 37\nframes 5\nclick PlacingItemSystem.AcceptPlaceItem");
        PlaceItem first = Foundations().Single();
        Vector3 at = first.transform.position;
        LookAt(at + new Vector3(2f, 0f, 0f));     // its east point
        Run("frames 5\nclick PlacingItemSystem.AcceptPlaceItem");
        LookAt(at + new Vector3(0f, 0f, -2f));    // its south point
        Run("frames 5\nclick PlacingItemSystem.AcceptPlaceItem");

        // Neighbours sit one grid step of 2 units from the first: east at +x, south at -z.
        PlaceItem east = Foundations().Single(p => p.transform.position == at + new Vector3(2f, 0f, 0f));
        PlaceItem south = Foundations().Single(p => p.transform.position == at + new Vector3(0f, 0f, -2f));
        // These asserts pair the wall indices as 0 north, 1 south, 2 east and 3 west. A shared
        // wall is hidden on both parts, and the outer walls stay shown.
        Assert.False(first.activate[2].activeSelf);      // east wall of the first, shared with the second
        Assert.False(east.activate[3].activeSelf);
        Assert.False(first.activate[1].activeSelf);      // south wall, shared with the third
        Assert.False(south.activate[0].activeSelf);
        Assert.True(first.activate[0].activeSelf);
        Assert.True(east.activate[1].activeSelf);
        Assert.All(first.addMeshColider, w => Assert.NotNull(w.GetComponent<MeshCollider>()));
        // All 3 foundations given were used, one for each accept.
        Assert.Equal(0, Count(AllItems.WoodenFoundation));
        Assert.Null(PlacingItemSystem.Instance.placingItem);
        Assert.DoesNotContain(EngineHost.Objects, g => g.name == "tmp");

        SaveController.onSave();
        int experience = PlayerStats.Experience;
        // Destroy takes effect only after a frame, so the frame runs before loading; otherwise the
        // load would meet the old parts.
        foreach (PlaceItem p in Foundations()) Object.Destroy(p.gameObject);
        Run("frames 1");
        SaveController.onLoad();
        Run("frames 1");

        // The three adjacent foundations form a single grid, not one grid each.
        Matrix grid = MatrixManager.instance.matrixList.Single();
        Assert.Equal(3, Foundations().Length);          // the empty corner of the 2 x 2 grid stays empty
        Assert.Equal(3, grid.placeItemMatrix.SelectMany(row => row).Count(p => p != null));
        Assert.False(Foundations().Single(p => p.transform.position == at).activate[2].activeSelf);
        Assert.Equal(experience, PlayerStats.Experience);     // placing gives experience, loading does not
        Assert.Empty(exceptions);
    }

    [Fact]
    public void CraftingAtTheWorkbenchTakesTheIngredientsAndGivesTheItemAfterItsCraftTime()
    {
        var exceptions = NewGame();
        Give(AllItems.Stick, 3);
        int depth = 0;
        System.Action<int> crafted = d => depth = d;
        CraftManager.itemCrafted += crafted;
        try
        {
            Run("click GameWorkbench.Use\nclick CraftManager.SetInfo 51\nclick CraftManager.Craft");    // 2 Stick, 2 s
            // Starting the craft takes its 2 sticks from the 3 held, and the slot then shows 1
            // held of the 2 needed.
            Assert.Equal(1, Count(AllItems.Stick));
            Assert.Equal("1/2", GameObject.Find("CraftManager/ingredientsRoot/CraftSlot(Clone)/countText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Subset(Object.FindObjectsOfType<CraftSlot>().Select(s => s.items[0].id).ToHashSet(), new HashSet<int> { 2, 22, 86, 5, 28 });   // bow, arrows, rod, torch, bucket
            // The item must be missing at 90 frames and present at 105, which checks both sides of
            // the craft time.
            Run("frames 90");
            Assert.Equal(0, Count(AllItems.ProcessedStick));
            Run("frames 15");
            Assert.Equal(1, Count(AllItems.ProcessedStick));
            Assert.Equal(1, depth);
        }
        finally { CraftManager.itemCrafted -= crafted; }
        Assert.Empty(exceptions);
    }

    [Fact]
    public void CraftingRefusesMissingIngredientsAndASkipWithoutGoldAndCancellingGivesTheIngredientsBack()
    {
        var exceptions = NewGame();
        Run("click GameWorkbench.Use\nclick CraftManager.SetInfo 1\nclick CraftManager.Craft");     // the axe, with nothing held
        Assert.Contains("Not enough resources!", GameHost.State());
        Run("press ErrorDialog/panel/ActionButton");           // the rewarded ad adds what the recipe lacks
        // Nothing was held, so after the ad the counts are exactly the axe recipe: 1 processed
        // stick, 2 stones, 1 rope.
        Assert.Equal(new[] { 1, 2, 1 }, new[] { Count(AllItems.ProcessedStick), Count(AllItems.Stone), Count(AllItems.Rope) });

        // Craft takes the ingredients (stone drops to 0). The skip is then refused for lack of
        // gold, and the craft keeps running.
        Run("click CraftManager.Craft\nclick CraftManager.SkipForGold\npress ErrorDialog/panel/ActionButton");
        Assert.Contains("Not enough money!", GameHost.State());
        Assert.Equal(0, Count(AllItems.Stone));
        // The extra 300 frames after Cancel show that the stopped craft never yields the axe.
        Run("frames 100\nclick CraftManager.Cancel\nframes 300");
        Assert.Equal(0, Count(AllItems.MakeshiftStoneAxe));
        Assert.Equal(new[] { 1, 2, 1 }, new[] { Count(AllItems.ProcessedStick), Count(AllItems.Stone), Count(AllItems.Rope) });
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AWallAwayFromAFoundationIsRefusedAndCancellingGivesItBack()
    {
        var exceptions = NewGame();
        Give(AllItems.WoodenWall, 1);
        LookAt(new Vector3(20f, 0f, 10f));
        Run("click PlacingItemSystem.Place 40\nframes 5\nclick PlacingItemSystem.AcceptPlaceItem");
        // The refused accept leaves the wall in placing, and it was already taken from the
        // inventory when placing started.
        GameObject wall = PlacingItemSystem.Instance.placingItem;
        Assert.Contains("This object should be combined!", GameHost.State());
        Assert.NotNull(wall);
        Assert.Equal(0, Count(AllItems.WoodenWall));

        Run("click PlacingItemSystem.CancelPlaceItem");
        Assert.Null(PlacingItemSystem.Instance.placingItem);
        Assert.False(wall.activeSelf);
        Assert.Equal(1, Count(AllItems.WoodenWall));

        Give(AllItems.WoodenFoundation, 1);
        Run("click PlacingItemSystem.Place 37\nframes 5\nclick PlacingItemSystem.AcceptPlaceItem");
        // The look point is 0.95 south of the foundation's centre, and the accepted wall has to
        // sit exactly there.
        Vector3 edge = Foundations().Single().transform.position + new Vector3(0f, 0f, -0.95f);
        LookAt(edge);                                    // the foundation's south wall point
        Run("click PlacingItemSystem.Place 40\nframes 5");
        wall = PlacingItemSystem.Instance.placingItem;
        Run("click PlacingItemSystem.AcceptPlaceItem");
        Assert.Null(PlacingItemSystem.Instance.placingItem);
        Assert.Equal(edge, wall.transform.position);
        Assert.Equal(0, Count(AllItems.WoodenWall));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void CookingAtAPotWarmedByALitFireTurnsRawMeatIntoRoastedMeat()
    {
        var exceptions = NewGame();
        Give(AllItems.Meat, 1);
        // The pot is cold before the fire is lit, so cooking is refused and the meat stays.
        Run("click CookingSystem.SetInfo RoastedMeat\nclick CookingSystem.CookButton");
        Assert.Contains("The pot is not warm enough.", GameHost.State());
        Run("click CookingFire(Clone):GameWorkbench.Use\nclick CraftManager.SetInfo 8\nclick CraftManager.Craft\nframes 520");   // the pot's craft panel
        Assert.Equal(1, Count(AllItems.Meat));

        // The fire burns for 1100 frames to warm the pot. Cooking then takes the meat at once, and
        // the roasted meat appears only after its craft time.
        Run("click GameFire.Use\nframes 1100\nclick CookingSystem.CookButton\nframes 450");
        Assert.Equal(0, Count(AllItems.Meat));
        Assert.Equal(0, Count(AllItems.RoastedMeat));
        Run("frames 70");                                // its craft time, 10 s
        Assert.Equal(1, Count(AllItems.RoastedMeat));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ACampfireWarmsWhatIsNearOnlyWhileLitAndShadesTheDayNearIt()
    {
        var exceptions = NewGame();
        CookingPot pot = Object.FindObjectOfType<CookingPot>();
        GameFire fire = Object.FindObjectOfType<GameFire>();
        Run("frames 300");
        // 20 is the air's warmth, reached with the fire still out.
        Assert.Equal(20f, pot.Warm.CurrentValue);       // the air, once the player comes near: the fire is out

        Run("click GameFire.Use\nframes 250");
        float warmed = pot.Warm.CurrentValue;
        Assert.Equal(40f, warmed);                       // 5 s at 4 a second: 3 from the fire, 1 while it warms the pot
        Assert.Contains(fire.transform, DayTime.Instance.SimplGameFires);

        Run("click GameFire.Use\nframes 250");
        // Once the fire is put out, the warmth may rise by at most 4 more and must not fall below
        // the lit value.
        Assert.InRange(pot.Warm.CurrentValue, warmed, warmed + 4f);
        Assert.DoesNotContain(fire.transform, DayTime.Instance.SimplGameFires);

        Give(AllItems.Campfire, 1);                      // a new campfire, its first placing cancelled
        Camera.main.transform.LookAt(new Vector3(-4f, 11.5f, 3f));   // on the plateau beside him
        Run("click PlacingItemSystem.Place 32\nframes 5\nclick PlacingItemSystem.CancelPlaceItem\nclick PlacingItemSystem.Place 32\nframes 5");
        GameFire placed = PlacingItemSystem.Instance.placingItem.GetComponent<GameFire>();
        Run("click PlacingItemSystem.AcceptPlaceItem\nframes 100");
        Assert.True(placed.IsFire);
        // lifePoints is private, so it is read by reflection; a value under 600 after 100 frames
        // shows the fire is burning down.
        Assert.True((float)typeof(GameFire).GetField("lifePoints", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(placed) < 600f);   // it burns down
        Assert.Empty(exceptions);
    }

    [Fact]
    public void SleepingIsRefusedByDayAndAtNightWakesThePlayerHealedInTheMorning()
    {
        var exceptions = NewGame();
        Run("click SleepingPlace.Use");
        Assert.Contains("You can sleep only at night.", GameHost.State());
        Run("press ErrorDialog/panel/CloseButton\nclick LevelLoader.LoadLevelUnstatic GameScene\nframes 30");   // continued: the player out of the cutscene
        PlayerStats.instance.transform.position = new Vector3(0.5f, 11.5f, -6.8f);   // by the bed, with nothing else in reach
        Run("frames 2\nclick UserControl.Use\nframes 60\npress ErrorDialog/panel/CloseButton\nclick UserControl.Use\nframes 60");
        Assert.Contains("You can sleep only at night.", GameHost.State());   // the bed, its icon gone after the first use, is used again

        PlayerStats.instance.Health.CurrentValue = 10f;
        // Day time 2500 is night here, so sleeping is allowed; after 100 frames it must be morning
        // (600 to 700) with full health.
        Run("press ErrorDialog/panel/CloseButton\nclick SunController.SetDayTime 2500\nclick SleepingPlace.Use\nframes 100");
        Assert.False(SunController.IsNight);
        Assert.InRange(SunController.GetDayTime(), 600f, 700f);
        Assert.Equal(PlayerStats.instance.Health.MaxValue, PlayerStats.instance.Health.CurrentValue);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AGridGrowsByTheWholeDeltaWhenAPartJoinsTwoCellsBeforeItsFirst()
    {
        // Builds a grid directly on bare objects, with no scene loaded, and checks only the cell
        // layout.
        StartTests.Boot();
        PlaceItem first = new GameObject("first").AddComponent<PlaceItem>(), next = new GameObject("next").AddComponent<PlaceItem>();
        var grid = new Matrix(1, first);

        // A delta of -2 on the second index places next two cells before first, so first moves
        // from index 0 to index 2, leaving one empty cell between them.
        grid.ExpandMatrixWithElement(0, -2, next, first);

        Assert.Same(next, grid.placeItemMatrix[0][0]);
        Assert.Same(first, grid.placeItemMatrix[0][2]);
    }

    [Fact]
    public void TheDoorSwapsOnUseAndTheBoatSeatsThePlayerWhoSteersItAndLeavesIt()
    {
        var exceptions = NewGame();
        GameDoor door = Object.FindObjectOfType<GameDoor>();
        GameBoat boat = Object.FindObjectOfType<GameBoat>();
        // The door's collider switches between trigger and solid on each use, so the test compares
        // against the value it had first.
        bool passable = door.GetComponent<BoxCollider>().isTrigger;
        Run("click GameDoor.Use");
        Assert.NotEqual(passable, door.GetComponent<BoxCollider>().isTrigger);

        Run("click GameBoat.Use\naxis Horizontal 1\naxis Vertical 1\nframes 50");
        // The player's parent is the seat, and the seat's parent is the boat.
        Assert.Same(boat.transform, PlayerStats.instance.transform.parent.parent);      // on its seat
        Assert.True(Vector3.Distance(PlayerStats.instance.transform.parent.position, PlayerStats.instance.transform.position) < 0.1f);   // still sitting there
        Assert.NotEqual(0f, boat.transform.eulerAngles.y);     // steered
        // Inputs are cleared before leaving, and getting off removes the player's parent.
        Run("axis Horizontal 0\naxis Vertical 0\nclick GameBoat.Use");
        Assert.Null(PlayerStats.instance.transform.parent);
        Assert.Empty(exceptions);
    }
}
