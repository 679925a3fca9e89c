/*
 * Checks the main menu, a new game, save slots, leaving the game, settings and game over, all
 * through host commands. Do runs each argument as one command on a shared writer and returns the
 * output, and state dumps are then searched for object paths and texts. Restart resets the engine
 * and boots again on the same data folder, so settings.xml and PlayerPrefs survive; the settings
 * and rating tests depend on this. LoadSlot hooks SaveController.onLoad to capture the player
 * right after loading, before later frames change him.
 */
using System;
using System.IO;
using System.Linq;
using GameItems;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Main menu, new game and loading, leaving, save and load, settings, game over (jobs J1-J4, J6-J8).
public class SaveMenuTests
{
    /// <summary>
    /// Commands are not split on newlines; each argument must be a single command.
    /// </summary>
    static string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string c in commands) GameHost.Execute(c, output);
        return output.ToString();
    }

    /// <summary>
    /// settings.xml and matrix.xml are looked for here.
    /// </summary>
    static string SaveFile(string name) { return Path.Combine(Application.persistentDataPath, name); }

    static void NewGame()
    {
        // Only five frames follow the click, without the longer wait PlayerWorldTests uses before
        // the player is shown.
        Do("frames 20", "click LevelLoader.NewGame GameScene", "frames 5");
    }

    // Leaves the game through the confirm dialog (OK) and waits for the menu.
    static string LeaveToMenu()
    {
        // ActionButton confirms the dialog's OK, and 20 frames let the menu come in before the
        // dump.
        return Do("click LevelLoader.LoadLevelWithVerification MainMenu", "press ActionButton", "frames 20", "state");
    }

    // Loads the slot from the menu; the player as LoadAll left him (before the stats tick and movement go on).
    static (Vector3 position, float eat, float health) LoadSlot(int slot)
    {
        // The -1 values stay in place if onLoad never fires, so a missed load shows in the stat
        // assertions.
        var loaded = (position: Vector3.zero, eat: -1f, health: -1f);
        Action capture = () => loaded = (PlayerStats.instance.transform.position, PlayerStats.instance.Eat.CurrentValue, PlayerStats.instance.Health.CurrentValue);
        SaveController.onLoad += capture;
        try { Do("click LoadSlot" + slot + ".Loading", "frames 5"); }
        finally { SaveController.onLoad -= capture; }
        return loaded;
    }

    // Restarts the host on the same data folder.
    static void Restart()
    {
        // The order matters: the engine is reset, handlers left over from the previous boot are
        // dropped, and then the host boots again.
        EngineHost.Reset();
        StartTests.DropDeadHandlers();
        GameHost.Boot();
    }

    [Fact]
    public void TheMenuBootsWithDefaultSettingsAndAsksForARatingOnTheNextLaunch()
    {
        var exceptions = StartTests.Boot();

        string first = Do("frames 20", "state");
        Restart();
        // A second launch shows the rating panel, and MoreGames.SetInt is clicked there. The third
        // launch no longer shows it.
        string second = Do("frames 2", "click MoreGames.SetInt", "state");
        Restart();
        string rated = Do("frames 2", "state");

        Assert.Contains("<Sensitivity>7</Sensitivity>", File.ReadAllText(SaveFile("settings.xml")));   // no settings file: defaults written
        Assert.Contains("SettingsView/sensitivitySlider [Slider]\n    slider: 7", first);
        Assert.DoesNotContain("LoadSlot1", first);   // no save, no slot
        Assert.True(PlayerPrefs.HasKey(MySingleton.FIRST_LAUNCH_KEY));
        Assert.DoesNotContain("MoreGames/rateUsPanel", first);
        Assert.Contains("MoreGames/rateUsPanel []", second);
        Assert.DoesNotContain("MoreGames/rateUsPanel", rated);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void NewGameActivatesTheNewGameObjectsAndAutosavesEveryMinute()
    {
        var exceptions = StartTests.Boot();
        NewGame();
        string state = Do("state");
        // 3050 frames are run for the autosave. Afterwards slot 0 exists and slot 1 does not, so
        // the autosave writes slot 0.
        Do("frames 3050");

        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Contains("SaveController/activate []", state);
        Assert.True(SaveController.IsSaveExist(0));
        Assert.False(SaveController.IsSaveExist(1));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void SaveLeaveAndLoadRestoresPositionStatsEquipmentInventoryAndAPlacedObject()
    {
        var exceptions = StartTests.Boot();
        NewGame();
        PlayerStats player = PlayerStats.instance;
        player.transform.position = new Vector3(12, 3, -7);
        player.Eat.CurrentValue = 333;
        player.Health.CurrentValue = 250;
        // Item 45 and six of item 0 are added, so the equipped item and the inventory count can
        // both be checked after loading.
        InventoryDB.inventoryDB.AddItems<InventoryDB_Record>(new[] { new Item { id = 45, count = 1 }, new Item { id = 0, count = 6 } });
        EquipSystem.Instance.EquipItem(45);
        var fire = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Items/Campfire"), new Vector3(5, 0, 5), Quaternion.identity);
        PlaceItem place = fire.GetComponent<PlaceItem>();
        place.items = new[] { new Item { id = (int)AllItems.Campfire, count = 1 } };
        place.Place();
        // The placed campfire joins the save's object list, so SaveAll writes it out.
        SaveController.instance.objects.Add(fire);
        PlayerStats.Experience = 20;

        string saved = Do("click SaveController.SaveAll 1", "state");
        Assert.True(fire.activeSelf);   // the save (as the autosave's) leaves the placed objects in the game
        string menu = LeaveToMenu();
        var loaded = LoadSlot(1);

        Assert.Contains("Toast/_text [CanvasRenderer, Text]\n    text: Game Saved", saved);
        // The menu's slot label shows the save time stored under SaveTime for slot 1.
        Assert.Contains("LoadSlot1/dataText [CanvasRenderer, Text]\n    text: " + SaveController.GetKey<string>("SaveTime", 1), menu);
        Assert.DoesNotContain("ErrorDialog", menu);   // the OK's handler closed the game's dialog: no error scene came in its place
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Equal(new Vector3(12, 3, -7), loaded.position);
        Assert.Equal(333, loaded.eat);
        Assert.Equal(250, loaded.health);
        Assert.Equal(20, PlayerStats.Experience);
        // Item 45 comes back equipped in the chest slot.
        Assert.Equal(45, EquipSystem.Instance.equipedItems[EquipReference.Chest]);
        Assert.Equal(6, InventoryDB.inventoryDB.GetRecord(0).count);
        // After loading there is exactly one placed object: the campfire, at its saved position.
        GameObject placed = Assert.Single(SaveController.instance.objects);
        Assert.Equal("Campfire", placed.name);
        Assert.Equal(new Vector3(5, 0, 5), placed.transform.position);
        // the skippable ad after leaving runs into AdvertiseService's missing privacy controller (issue I)
        Assert.DoesNotContain(exceptions, e => !e.Contains("AdvertiseService.ShowSkipableAds"));
    }

    [Fact]
    public void ASlotSavedWithNoHealthLoadsAtTheSpawnPointWithDefaultStats()
    {
        StartTests.Boot();
        Do("frames 20", "click LevelLoader.LoadLevelUnstatic GameScene", "frames 5");   // continued on a device that never started a game
        Vector3 spawn = PlayerStats.instance.spawnPlace;
        PlayerStats.instance.transform.position = new Vector3(40, 0, 40);
        // A slot saved with zero health.
        PlayerStats.instance.Health.CurrentValue = 0;
        InventoryDB.inventoryDB.AddItems<InventoryDB_Record>(new[] { new Item { id = 0, count = 6 } });
        Do("click SaveController.SaveAll 1");
        Assert.True(File.Exists(SaveFile("matrix.xml")));
        LeaveToMenu();
        var loaded = LoadSlot(1);

        // Position and health fall back to the spawn point and 400, while the inventory is still
        // restored from the slot.
        Assert.Equal(spawn, loaded.position);
        Assert.Equal(400, loaded.health);
        Assert.Equal(6, InventoryDB.inventoryDB.GetRecord(0).count);
    }

    [Fact]
    public void ADeletedSlotDisappearsFromTheList()
    {
        StartTests.Boot();
        NewGame();
        Do("click SaveController.SaveAll 2");
        Assert.Contains("LoadSlot2 [LoadSlot]", LeaveToMenu());

        // The slot is deleted, and ActionButton confirms the deletion dialog.
        string state = Do("click LoadSlot2.Delete", "frames 2", "press ActionButton", "state");

        Assert.DoesNotContain("LoadSlot2 [LoadSlot]", state);
        Assert.False(SaveController.IsSaveExist(2));
    }

    [Fact]
    public void TheQuitDialogsCancelKeepsTheGameAndExitQuits()
    {
        StartTests.Boot();
        NewGame();

        // CloseButton cancels the quit dialog, so the game scene stays and no error panel appears.
        // ExitGame then only sets QuitRequested on the host.
        string state = Do("click LevelLoader.LoadLevelWithVerification MainMenu", "press CloseButton", "frames 5", "state");
        Do("click LevelLoader.ExitGame");

        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("ErrorDialog/panel", state);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ASettingChangeIsSavedAndReadBackAfterARestart()
    {
        var exceptions = StartTests.Boot();
        // The changes reach settings.xml only through Save, and the restart reads them back.
        Do("click SettingsController.SetSensitivity 4", "click SettingsController.SetFog True", "click SettingsController.Save");

        Restart();
        string state = Do("frames 2", "state");

        Assert.Equal(4, SettingsController.Instance.ss.Sensitivity);
        Assert.True(SettingsController.Instance.ss.Fog);
        Assert.Contains("SettingsView/sensitivitySlider [Slider]\n    slider: 4", state);
        Assert.Contains("SettingsView/fogToggle [Toggle, ToggleSpriteSwap, ToggleSettingsView]\n    toggle: on", state);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void WaterFogFollowsTheWaterButKeepsThePlayersChoice()
    {
        StartTests.Boot();
        SettingsController settings = SettingsController.Instance;
        settings.SetFog(false);

        settings.SetFog(true, true);   // as GameWater calls it when the camera goes under water
        bool underWater = RenderSettings.fog;
        settings.SetFog(true, false);  // and when it comes up

        Assert.True(underWater);
        Assert.False(RenderSettings.fog);
        // The water calls change the fog in the scene, but the player's saved choice stays off.
        Assert.False(settings.ss.Fog);
    }

    [Fact]
    public void GameOverPausesAndGoingBackToTheMenuResumes()
    {
        StartTests.Boot();
        NewGame();
        Do("frames 100");   // the islands around the player streamed in

        PlayerStats.instance.GetDamage(1000);
        string over = Do("state");
        // The scale is read right after death, before the menu load resets it to 1.
        float pausedScale = Time.timeScale;
        string menu = Do("click LevelLoader.LoadLevelUnstatic MainMenu", "frames 20", "state");

        Assert.Contains("InterfaceController/gameOverPanel []", over);
        Assert.DoesNotContain("StartLevelLoading", menu);   // the loading scene unloaded
        Assert.Equal(0, pausedScale);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
    }
}
