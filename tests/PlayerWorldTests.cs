/*
 * Drives the game through text commands to check the player's stats, combat, animals, fishing, the
 * day cycle, water, movement and a timed speed effect in GameScene. Most tests start with NewGame,
 * which boots the host and empties the exception list once the player has arrived, so only later
 * errors count. Host feeds a script to GameHost.Execute line by line and returns what the commands
 * wrote. Small helpers read the player singleton, find the first boar, read inventory counts, read
 * private fields by reflection and set the day cycle directly. How far the world moves depends on
 * the frame counts in each script.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AI;
using GALMEZA.Patterns;
using GALMEZA.Reusable.Scriptable.Powerups;
using GameItems;
using UnityEngine;
using Xunit;

// Jobs J21-J27 and J48 in the GameScene of a new game: stats, combat, animals, fishing, day and night, water, movement, power-ups.
public class PlayerWorldTests
{
    /// <summary>
    /// Pickup is pressed and released at one mouse position, with two frames after each, so the
    /// press and the release fall on separate frames.
    /// </summary>
    const string Tap = "mouse move 640 360\nbutton Pickup down\nframes 2\nbutton Pickup up\nframes 2\n";
    /// <summary>
    /// After the tap, the Player animator's AttackMarker is raised to 1 and lowered to 0, with two
    /// frames each, so the hit comes through the animator parameter.
    /// </summary>
    const string Swing = Tap + "anim Player AttackMarker 1\nframes 2\nanim Player AttackMarker 0\nframes 2\n";

    // The host's boot and New Game, run until the player stands in GameScene; the exceptions logged from then on.
    static List<string> NewGame()
    {
        // Boot returns a list that keeps collecting logged exceptions while the test runs.
        var exceptions = StartTests.Boot();
        Host("frames 20\nclick LevelLoader.NewGame GameScene\nframes 30\nclick LevelLoader.LoadLevelUnstatic GameScene\nframes 30");   // continued: the new game's cutscene hides the player
        // It is emptied in place, so the same list goes on collecting and errors from boot and
        // loading don't fail the tests.
        exceptions.Clear();
        return exceptions;
    }

    /// <summary>
    /// Empty lines are skipped, so scripts may end in a newline as Tap and Swing do. Every line
    /// runs in order on one writer, and the joined output comes back for assertions such as state
    /// dumps.
    /// </summary>
    static string Host(string commands)
    {
        var output = new StringWriter();
        foreach (string line in commands.Split('\n')) if (line.Length > 0) GameHost.Execute(line, output);
        return output.ToString();
    }

    static PlayerStats Player { get { return PlayerStats.instance; } }
    /// <summary>
    /// First throws if no SmartAI's name starts with "Boar", so any test that uses this needs a
    /// boar in the scene.
    /// </summary>
    static SmartAI Boar { get { return Object.FindObjectsOfType<SmartAI>().First(a => a.name.StartsWith("Boar")); } }
    static int Count(AllItems item) { return InventoryDB.inventoryDB.GetRecord((int)item).count; }
    /// <summary>
    /// GetField with these flags finds only non-public instance fields declared on the runtime
    /// type; for any other field it returns null, and GetValue then throws a
    /// NullReferenceException.
    /// </summary>
    static object Field(object owner, string name) { return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner); }
    /// <summary>
    /// The cycle's value is set directly rather than waited for. The stats test uses 1000 as day
    /// and 2500 as night.
    /// </summary>
    static void Day(float time) { Singleton<DayTime>.Instance.DayCycle.CurrentValue = time; }

    // Runs frames until the player's once-a-second stats tick has happened.
    static void Tick()
    {
        // Only eat and health are watched, so a tick that changes only water or warmth is not seen
        // here. The stats test shows that eat drops on every tick.
        float eat = Player.Eat.CurrentValue, health = Player.Health.CurrentValue;
        // The loop gives up after 60 frames if neither value has moved.
        for (int i = 0; i < 60 && Player.Eat.CurrentValue == eat && Player.Health.CurrentValue == health; i++) Host("frames 1");
    }

    // ---- J21 stats

    [Fact]
    public void StatsTickOncePerSecondWarmingByDayAndChillingByNight()
    {
        var exceptions = NewGame();
        Day(1000f);
        // The first Tick lines the test up on a tick boundary, so the second one measures exactly
        // one tick.
        Tick();
        float eat = Player.Eat.CurrentValue, water = Player.Water.CurrentValue, warm = Player.Warm.CurrentValue;
        Tick();
        // At day time 1000 one tick lowers eat and water by 1 each and raises warmth by 1.
        Assert.Equal(new[] { eat - 1, water - 1, warm + 1 }, new[] { Player.Eat.CurrentValue, Player.Water.CurrentValue, Player.Warm.CurrentValue });

        Day(2500f);
        Tick();
        // At night warmth drops by 1, so it returns to the value it had before the day tick: warm
        // + 1 - 1.
        Assert.Equal(warm, Player.Warm.CurrentValue);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void EachEmptyStatCostsHealthAndSwimmingChillsTwiceMore()
    {
        NewGame();
        Day(2500f);
        Tick();
        // Night, with eat and water empty and warmth at 3, so after one tick all three stats are
        // at zero.
        Player.Eat.CurrentValue = Player.Water.CurrentValue = 0f;
        Player.Warm.CurrentValue = 3f;
        UserControl.Instance.SetSwim(true);
        float health = Player.Health.CurrentValue;
        Tick();
        Assert.Equal(0f, Player.Warm.CurrentValue);   // 3 - 2 swimming - 1 by night
        // Three health are lost, one for each stat that is empty after the tick.
        Assert.Equal(health - 3f, Player.Health.CurrentValue);
    }

    [Fact]
    public void DeathEndsTheGameHealingGivesHalfAndExperienceRaisesLevels()
    {
        NewGame();
        // 1000 damage is far above the 400 health a new player has in the other tests.
        Player.GetDamage(1000f, DamageType.Animal);
        Assert.True(InterfaceController.Instance.gameOverPanel.activeSelf);
        Assert.False(Player.IsHitable);

        Player.Health.CurrentValue = 100f;
        Player.HealUp();
        // HealUp from 100 ends at 400, the full health seen elsewhere.
        Assert.Equal(400f, Player.Health.CurrentValue);

        // The experience needed for levels 1, 2 and 6 is rounded to two places, so small float
        // error doesn't fail the comparison.
        Assert.Equal(new[] { 0f, 7.72f, 52.48f }, new[] { 1, 2, 6 }.Select(l => (float)System.Math.Round(PlayerStats.ExpToLevel(l), 2)));
        int ups = 0;
        System.Action up = () => ups++;
        PlayerStats.onPlayerLevelUp += up;
        // 7 is below the 7.72 needed for level 2, so there is no level-up yet. 8 passes it and
        // fires the event exactly once.
        PlayerStats.Experience = 7;
        PlayerStats.Experience = 8;
        // The handler is removed before the asserts so the static event doesn't keep it after this
        // test.
        PlayerStats.onPlayerLevelUp -= up;
        Assert.Equal(2, PlayerStats.CurrentLevel);
        Assert.Equal(1, ups);
    }

    // ---- J22 combat

    [Fact]
    public void AxeSwingsDropTheTreesLogsAndFellIt()
    {
        var exceptions = NewGame();
        var tree = Object.FindObjectsOfType<EnvironmentItemSource>().First(s => s.objectType == DamageType.Tree);
        // Item 1 is equipped, five swings follow, and then a state dump that the Log text
        // assertion searches.
        string output = Host("click EquipSystem.EquipItem 1\n" + Swing + Swing + Swing + Swing + Swing + "frames 5\nstate");

        Assert.True(Count(AllItems.Log) >= 10);
        Assert.Contains("text: Log", output);
        Assert.False(tree.gameObject.activeSelf);
        // Unity's == treats a destroyed object as null, so a non-null reference together with an
        // inactive object means the tree was deactivated.
        Assert.True(tree != null);   // back in the pool, not destroyed
        Host("click EquipSystem.EquipItem 5\n" + Swing);                 // the torch's flame burns in hand
        Assert.True(Object.FindObjectOfType<SimpleGameFire>().IsFire);
        // Item 28 is equipped, the player walks forward for 152 frames and looks down, then swings
        // twice. Cast uses the same walk and look to reach the sea.
        Host("click EquipSystem.EquipItem 28\naxis Vertical 1\nframes 152\naxis Vertical 0\naxis MouseTouchY -50\nframes 60\naxis MouseTouchY 0\n" + Swing + Swing);
        Assert.Equal(1, Count(AllItems.BadWater));                        // the bucket filled at the sea
        // includeInactive is true because the felled tree is inactive now.
        Assert.NotEmpty(tree.GetComponentsInChildren<SerifController>(true));   // the blows' marks
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ASwingMarksTheTreeItHitsNotTheOneBehindIt()
    {
        NewGame();
        var tree = Object.FindObjectsOfType<EnvironmentItemSource>().First(s => s.objectType == DamageType.Tree);
        // The copy stands 0.8 m further along z, behind the first tree as seen from the player.
        var behind = Object.Instantiate(tree.gameObject, tree.transform.position + new Vector3(0f, 0f, 0.8f), tree.transform.rotation);
        Host("click EquipSystem.EquipItem 1\n" + Swing);
        Assert.NotEmpty(tree.GetComponentsInChildren<SerifController>());
        Assert.Empty(behind.GetComponentsInChildren<SerifController>());
    }

    /// <summary>
    /// The boar is placed behind the player at z -6, and the bow shot must find it.
    /// </summary>
    [Fact]
    public void BowArrowsHitTheAnimalInSightAndDropItsLoot()
    {
        NewGame();
        Boar.transform.position = new Vector3(0f, 11.5f, -6f);
        InventoryDB.inventoryDB.AddItem((int)AllItems.MakeshiftWoodenArrows, 5, true);
        // ArrowMarker is raised before AttackMarker, both are lowered together, and 60 frames
        // follow for the flight.
        string shot = Tap + "anim Player ArrowMarker 1\nframes 2\nanim Player AttackMarker 1\nframes 2\nanim Player ArrowMarker 0\nanim Player AttackMarker 0\nframes 60\n";
        // The movement test shows that MouseTouchX 90 held for 49 frames turns the player about
        // 90°. Here 180 for 49 frames turns him about 180°, to the boar behind him. Then item 2 is
        // equipped and the shot script runs.
        Host("click EquipSystem.EquipItem 2\nbutton Pickup down\naxis MouseTouchX 180\nframes 49\naxis MouseTouchX 0\nbutton Pickup up\n" + shot);

        Assert.Equal(35f, Boar.Health.CurrentValue);   // 60 - (10 arrow + 15 bow)
        // One of the five arrows added is spent.
        Assert.Equal(4, Count(AllItems.MakeshiftWoodenArrows));
        // 25 damage yields 2 meat, which fits the boar test's drop of 2 for each 20 of damage.
        Assert.Equal(2, Count(AllItems.Meat));
    }

    [Fact]
    public void AnArrowShotAtNothingFliesAlongItsLengthAndStopsAtWhatItHits()
    {
        NewGame();
        // Euler(90, 0, 0) turns the prefab's local up axis onto +z, so an arrow that flies along
        // its length heads along z from a height of 13.
        var arrow = Object.Instantiate(Resources.Load<GameObject>("Items/MakeshiftWoodenArrows"), new Vector3(0f, 13f, 0f), Quaternion.Euler(90f, 0f, 0f));
        var script = arrow.GetComponent<ArrowScript>();
        // LaunchTo is called with no argument, so there is no target to aim at.
        script.LaunchTo();
        Host("frames 30");
        Assert.False(script.enabled);   // stopped at the tree 2 m ahead
        Assert.InRange(arrow.transform.position.z, 1f, 2.1f);
    }

    [Fact]
    public void TrapsAndBodyPartsScaleTheDamage()
    {
        NewGame();
        var body = Object.FindObjectOfType<DamageAplier>();   // the humanoid of the scene, standing in its trap
        // The humanoid starts at 95, not full health.
        Assert.Equal(95f, body.Health.CurrentValue);

        body.GetDamage(10f, DamageType.Null, null, Vector3.zero, GameObject.Find("Head").GetComponent<Collider>());
        // This collider is new and belongs to no part of the body.
        body.GetDamage(10f, DamageType.Null, null, Vector3.zero, new GameObject("Elsewhere").AddComponent<BoxCollider>());
        // The head hit and the hit on the unrelated collider together take 30, from 95 to 65.
        Assert.Equal(65f, body.Health.CurrentValue);
    }

    [Fact]
    public void ABushHoldingTheHumanoidHidesAndTheOldCreepOnceActiveBitesThePlayerWhoWalksToIt()
    {
        NewGame();
        // The bush's renderer is already off at the start, with the humanoid inside it.
        Assert.False(GameObject.Find("Bush").GetComponent<MeshRenderer>().enabled);
        var creep = Object.FindObjectOfType<OLD.AnimatorCreeps>();
        creep.animationsAttack = new[] { new AnimationClip { name = "bite" }, new AnimationClip { name = "claw" } };   // two attack clips, each next one picked at random
        Host("click AnimatorCreeps.SetActiveCreep True\nframes 100");
        Assert.Equal(400f, Player.Health.CurrentValue);   // not yet in its reach at the spawn point
        Assert.True(creep.transform.position.x > -6f);     // but on its way to him from its spot 10 m west

        // Turning about 90° with negative MouseTouchX, the player then walks for 150 frames and
        // waits another 150.
        Host("button Pickup down\naxis MouseTouchX -90\nframes 50\naxis MouseTouchX 0\nbutton Pickup up\naxis Vertical 1\nframes 150\naxis Vertical 0\nframes 150");   // 10 m west
        Assert.True(Player.Health.CurrentValue < 400f);
        Host("button Pickup down\naxis MouseTouchX 90\nframes 50\naxis MouseTouchX 0\nbutton Pickup up\naxis Vertical 1\nframes 20\naxis Vertical 0\nframes 5");   // a step aside, still in its reach
        Vector3 toPlayer = Player.transform.position - creep.transform.position;
        Assert.True(Vector3.Distance(creep.transform.forward, toPlayer.normalized) < 0.1f);   // it turns to face him
        float health = Player.Health.CurrentValue;
        Host("frames 450");
        Assert.InRange(health - Player.Health.CurrentValue, 10f, 110f);   // 9 s of its attack clips: a bite each 0.9 s at most
    }

    [Fact]
    public void ABushStaysHiddenOnceAPlayerWhoPassedThroughItHasLeft()
    {
        NewGame();
        // Two colliders sit 0.5 m above the bush's position, inside the box set below.
        foreach (string name in new[] { "StoneA", "StoneB" }) new GameObject(name).AddComponent<BoxCollider>().transform.position = new Vector3(30f, 30.5f, 0f);
        // A bush is built from scratch: a collider, a renderer and the CheckCollider under test.
        var bush = new GameObject("Shrub").AddComponent<BoxCollider>().gameObject.AddComponent<MeshRenderer>().gameObject.AddComponent<CheckCollider>();
        bush.transform.position = new Vector3(30f, 30f, 0f);
        // The private serialized box is set to a 1 m cube, offset by -0.5 on x and z so that it is
        // centred on the bush horizontally.
        JsonUtility.FromJsonOverwrite("{\"_bounds\":{\"x\":1,\"y\":1,\"z\":1},\"_offset\":{\"x\":-0.5,\"y\":0,\"z\":-0.5}}", bush);
        // The tag is what marks this collider as a player.
        var visitor = new GameObject("Visitor") { tag = "Player" }.AddComponent<BoxCollider>();   // a player's body
        visitor.transform.position = new Vector3(30f, 30.5f, 0f);
        Host("frames 60");
        // After 60 frames the visitor moves 10 m away, out of the box.
        visitor.transform.position = new Vector3(40f, 30.5f, 0f);
        for (int i = 0; i < 100; i++)
        {
            Host("frames 1");
            Assert.False(bush.GetComponent<MeshRenderer>().enabled);   // the two stones in it still hide it
        }
    }

    // ---- J23 animals

    [Fact]
    public void ABoarPatrolsAttacksThePlayerItSeesAndDiesWithLootAndExperience()
    {
        // This test boots without NewGame and clears no exceptions, so errors logged during boot
        // count too.
        var exceptions = StartTests.Boot();
        Host("click LevelLoader.LoadLevelUnstatic GameScene\nframes 30");   // entered once, at the launch: the island starts on the balance data
        var boar = Boar;
        var states = new List<string>();
        // It waits up to 400 frames for Patrol and records whatever state has been reached, so a
        // boar that never patrols fails the sequence assert.
        for (int i = 0; i < 400 && boar.state != "Patrol"; i++) Host("frames 1");
        states.Add(boar.state);
        // The axe is equipped, the player turns around, looks down and walks for 200 frames toward
        // the boar.
        Host("click EquipSystem.EquipItem 1\naxis MouseTouchX 180\nframes 49\naxis MouseTouchX 0\naxis MouseTouchY -50\nframes 15\naxis MouseTouchY 0\naxis Vertical 1\nframes 200\naxis Vertical 0");
        // The wait ends at the boar's first hit, when health drops below 400, or after 600 frames.
        for (int i = 0; i < 600 && Player.Health.CurrentValue == 400f; i++) Host("frames 1");
        states.Add(boar.state);
        int experience = PlayerStats.Experience;
        Camera.main.transform.parent.LookAt(new Vector3(boar.transform.position.x, Player.transform.position.y + 1.6f, boar.transform.position.z));   // he turns to face it
        // At most eight swings, stopping as soon as the boar's health reaches zero.
        for (int i = 0; i < 8 && boar.Health.CurrentValue > 0; i++) Host(Swing);
        states.Add(boar.state);

        Assert.Equal(new[] { "Patrol", "Attack", "Die" }, states);
        Assert.True(Player.Health.CurrentValue < 400f);
        Assert.Equal(6, Count(AllItems.Meat));   // a drop of 2 for each 20 of damage
        Assert.True(PlayerStats.Experience >= experience + 10);
        // After 600 more frames the dead boar must be inactive, and exactly one SmartAI must share
        // its spawn spot.
        Host("frames 600");
        Assert.False(boar.gameObject.activeSelf);
        Assert.Single(Object.FindObjectsOfType<SmartAI>(), a => a.spawnSpot == boar.spawnSpot);   // the pack's young one
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AnAnimalThatCannotAttackRunsAndNoneTargetsAPlayerOutsideTheIsland()
    {
        NewGame();
        // The deer is matched by its exact name.
        var deer = Object.FindObjectsOfType<SmartAI>().First(a => a.name == "Deer");
        Host("button Pickup down\naxis MouseTouchX 90\nframes 49\naxis MouseTouchX 0\nbutton Pickup up\naxis Vertical 1\nframes 250\naxis Vertical 0");   // the player walks up to the deer
        for (int i = 0; i < 300 && deer.state != "Run"; i++) Host("frames 1");
        Assert.Equal("Run", deer.state);
        Host("frames 150");
        // After 150 more frames the deer must be over 7 m from the player.
        Assert.True(Vector3.Distance(deer.transform.position, Player.transform.position) > 7f);

        var boar = Boar;

        // With the player outside the island, even a boar 3 m away that is allowed to attack picks
        // no target in 200 frames.
        Player.IsInside = false;
        boar.isCanAttack = true;
        boar.transform.position = Player.transform.position + new Vector3(0f, 0f, -3f);
        Host("frames 200");
        Assert.Null(boar.TargetObject);

        Player.IsInside = true;
        // The boar is first removed from its spawn spot's list, so the pack no longer holds it
        // once the link is cleared.
        boar.spawnSpot.Ai.Remove(boar);
        boar.spawnSpot = null;   // a boar of no pack, its own leader, looks around itself
        boar.leader = null;
        boar.SetActiveCreep(true);
        Host("frames 200");
        Assert.Equal(Player, boar.TargetObject);
    }

    // ---- J24 fishing

    // New game, hooks, the rod in hand at the edge of the beach looking down at the sea, and a cast (the first tap after
    // looking around is taken for the end of the swipe).
    static void Cast(bool tutorial)
    {
        NewGame();
        if (!tutorial) Fishing.FishingSystem.Instance.FishEdu = 0f;   // past the tutorial, a bite waits one second
        InventoryDB.inventoryDB.AddItem((int)AllItems.Hook, 3, true);
        // Item 86 is equipped for fishing, then the same walk and look-down as the bucket. After
        // the two taps and 100 frames, FishingIdle is forced on animator layer 1.
        Host("click EquipSystem.EquipItem 86\naxis Vertical 1\nframes 152\naxis Vertical 0\naxis MouseTouchY -50\nframes 60\naxis MouseTouchY 0\n"
            + Tap + Tap + "frames 100\nanim Player 1 FishingIdle\nframes 2");
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so this is true only while a panel of that name
    /// is shown.
    /// </summary>
    static bool Showing(string panel) { return GameObject.Find(panel) != null; }

    [Fact]
    public void APullInTimeAndASwipeLandTheFish()
    {
        Cast(true);
        // It waits up to 600 frames for the bite's pull panel.
        for (int i = 0; i < 600 && !Showing("panelPull"); i++) Host("frames 1");
        // The Pull happens while the panel is up. After 80 frames, a 3-frame MouseTouchY swipe
        // lands the fish.
        Host("click FishingTapButton.Pull\nframes 80\naxis MouseTouchY -50\nframes 3\naxis MouseTouchY 0\nframes 5");

        Assert.True(Count(AllItems.Fish) > 0);
        Assert.Equal(0f, Fishing.FishingSystem.Instance.FishEdu);   // the tutorial is done
        Assert.False(Showing("panelSwipe"));
    }

    [Fact]
    public void WithoutAPullTheFishIsLostAndAwayFromWaterThereIsNoCast()
    {
        Cast(false);
        for (int i = 0; i < 600 && !Showing("panelPull"); i++) Host("frames 1");
        Host("click Fishing.FishingSystem.SkipFishing\nframes 700");   // an equip while the fish pulls
        Assert.Equal(0, Count(AllItems.Fish));
        Assert.False(Showing("panelPull"));
        // Another cast starts from the same spot without a new game.
        Host(Tap + "frames 100\nanim Player 1 FishingIdle\nframes 50");
        Assert.NotNull(Field(Fishing.FishingSystem.Instance, "startFishing"));   // the next cast waits for its bite

        // A fresh game with the rod equipped at the spawn point, so the tap happens away from the
        // sea.
        NewGame();
        InventoryDB.inventoryDB.AddItem((int)AllItems.Hook, 3, true);
        Host("click EquipSystem.EquipItem 86\n" + Tap + "frames 100");
        Assert.Null(Field(Fishing.FishingSystem.Instance, "startFishing"));
    }

    // ---- J25 day and night

    [Fact]
    public void TheDayCycleWrapsIntoNightAndTimeScalePrioritiesHold()
    {
        var exceptions = NewGame();
        Day(1999.5f);
        // 1999.5 still counts as day, and within 60 frames the cycle passes into night.
        Assert.False(SunController.IsNight);
        Host("frames 60");
        Assert.True(SunController.IsNight);
        Day(2699f);
        Host("frames 100");
        // From 2699, GetDayTime reads between 0 and 2 after 100 frames, so the cycle has wrapped
        // to its start, and that start is still night.
        Assert.InRange(SunController.GetDayTime(), 0f, 2f);
        Assert.True(SunController.IsNight);

        SunController.SetTimeScale(0f, 2);
        // A priority-1 request leaves the priority-2 pause in place.
        SunController.SetTimeScale(1f, 1);
        Assert.Equal(0f, Time.timeScale);
        // A new request at the same priority 2 replaces the pause.
        SunController.SetTimeScale(1f, 2);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(exceptions);
    }

    // ---- J26 water

    [Fact]
    public void DivingDrainsOxygenThenHealthAndSurfacingDriesTheLens()
    {
        var exceptions = NewGame();
        var water = Object.FindObjectOfType<GameWater>();
        Assert.False(water.underwater.activeInHierarchy || water.oxygenPanel.activeInHierarchy);   // on land
        // The player is moved to a height of 6.5 at z 20, under the sea, as the IsUnderWater
        // assertion confirms.
        Player.transform.position = new Vector3(0f, 6.5f, 20f);
        Host("frames 5");
        Assert.True(GameWater.IsUnderWater);
        Assert.True(water.oxygenPanel.activeSelf);
        Host("frames 600");
        // After 600 frames oxygen is about half spent, and health is still full.
        Assert.InRange(water.oxygenFill.fillAmount, 0.45f, 0.6f);
        Assert.Equal(400f, Player.Health.CurrentValue);
        Host("frames 800");
        // Health drops only in the following 800 frames, after the oxygen.
        Assert.True(Player.Health.CurrentValue < 400f);

        Player.gameObject.SetActive(false);   // hidden while he swims, then back
        Host("frames 2");
        Player.gameObject.SetActive(true);
        Host("frames 2");
        Player.transform.position = new Vector3(0f, 11.5f, 0f);
        Host("frames 2");
        Assert.Null(Field(Player.GetComponent<PlayerAnimator>(), "swimEnum"));   // the swim ran again and ended on land
        Assert.False(GameWater.IsUnderWater);
        Assert.False(water.oxygenPanel.activeSelf || water.oxygenFill.gameObject.activeInHierarchy || water.underwater.activeSelf);
        // Surfacing must leave AquaLens's private renderer enabled.
        Assert.True(((Renderer)Field(Camera.main.GetComponent<AquaLens>(), "_render")).enabled);
        Assert.Equal(new string[0], exceptions);
    }

    [Fact]
    public void TheIslandTriggerMarksThePlayerInsideUntilHeLeavesIt()
    {
        NewGame();
        Assert.True(Player.IsInside);
        // z 40 lies outside the island trigger. Two frames let the physics trigger exit run.
        Player.transform.position = new Vector3(0f, 6.5f, 40f);
        Host("frames 2");
        Assert.False(Player.IsInside);
    }

    // ---- J27 movement

    [Fact]
    public void AxisInputWalksAndTurnsThePlayer()
    {
        var exceptions = NewGame();
        // The player walks forward for 50 frames, turns with MouseTouchX 90 for 49 frames and
        // settles for 100 frames before the state dump.
        string output = Host("axis Vertical 1\nframes 50\naxis Vertical 0\naxis MouseTouchX 90\nframes 49\naxis MouseTouchX 0\nframes 100\nstate");
        Assert.InRange(Player.transform.position.z, 2.5f, 3.5f);
        Assert.InRange(Player.transform.eulerAngles.y, 80f, 100f);
        Assert.InRange(Object.FindObjectOfType<MapScr>().dotTrans.localPosition.y, 0.3f, 0.45f);   // the map's dot: 800 m over its 100 px
        // The dump lists the player object under the rig's clone, together with its PlayerStats
        // component.
        Assert.Contains("PlayerRig(Clone)/Player [PlayerStats", output);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void BothFirstPersonControllersNoticeTheLanding()
    {
        var exceptions = NewGame();
        // Two controllers are built from scratch and dropped from different heights, one at 12.5
        // and one at 14.5.
        var first = new GameObject("First").AddComponent<ModifyFirstPersonController>();
        JsonUtility.FromJsonOverwrite("{\"walkSpeed\":5,\"jumpSpeed\":5,\"stickToGroundForce\":1,\"_gravityMultiplier\":2}", first);
        var second = new GameObject("Second").AddComponent<CharacterController>().gameObject.AddComponent<PlayerController>();
        JsonUtility.FromJsonOverwrite("{\"_gravityMultiplier\":1}", second);
        first.transform.position = new Vector3(5f, 12.5f, 0f);
        second.transform.position = new Vector3(-5f, 14.5f, 0f);
        Host("frames 5");
        // At 9.81 m/s² for 0.08 to 0.1 s, the speed is 0.78 to 0.98 m/s downward.
        Assert.InRange(((Vector3)Field(second, "_moveDir")).y, -1f, -0.7f);   // 9.81 m/s² for 0.08-0.1 s
        Assert.InRange(second.transform.position.y, 14.42f, 14.5f);   // fallen at that speed, not twice it
        first.jump();
        Host("frames 100");
        // Within 100 frames of the jump the first controller must have landed and cleared its
        // jumping flag.
        Assert.False((bool)Field(first, "_jumping"));
        // The second controller has landed too: no vertical motion, and below its drop height.
        Assert.Equal(0f, ((Vector3)Field(second, "_moveDir")).y);
        Assert.True(second.transform.position.y < 12.6f);
        Assert.Empty(exceptions);
    }

    // ---- J48 power-ups

    [Fact]
    public void ASpeedEffectRunsForItsTimeThenEnds()
    {
        NewGame();
        var effect = ScriptableObject.CreateInstance<SpeedupContiniousEffect>();
        // The private execution time is set to 2 and the speed factor to 2.
        JsonUtility.FromJsonOverwrite("{\"_executionTime\":2,\"SpeedFactor\":2}", effect);
        int completed = 0;
        // The handler is never removed; it only counts completions for this test.
        ContiniousEffectsController.Instance.OnCompleteEffect += e => completed++;
        effect.ApplyTo(Player.gameObject);
        Host("frames 25");
        effect.ApplyTo(Player.gameObject);   // picked up again: the time starts over
        Host("frames 50");
        // While the effect runs, both the speed stat and the character's move multiplier show the
        // factor.
        Assert.Equal(2f, Player.GetComponent<PlayerSpeed>().Speed.CurrentValue);
        Assert.Equal(2f, Player.GetComponent<ThirdPersonCharacter>().m_MoveSpeedMultiplier);
        Assert.Equal(0, completed);
        Host("frames 60");
        // After 60 more frames the effect completes once, its entry is gone from the controller
        // and speed is back to 1.
        Assert.Equal(1, completed);
        Assert.Empty(ContiniousEffectsController.Instance.GetEffects(effect.GetInstanceID()));
        Assert.Equal(1f, Player.GetComponent<PlayerSpeed>().Speed.CurrentValue);
    }
}
