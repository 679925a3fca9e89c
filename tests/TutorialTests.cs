/*
 * Plays the tutorial flows through GameHost commands and mouse, axis and button input, then checks
 * the helper's hints, which tutorial phases count as complete, the time scale, the comic pages and
 * the island tutorial's tips. Boot resets the engine through StartTests.Boot and also clears the
 * destroyed flag of the helper's two singletons so they can be created again. Hint and Tip read
 * the on-screen text that most assertions compare against. Report builds the click command that
 * raises a helper event by its number. Tests that skip the opening tutorial store its four phases
 * in HelperCompletedMessages before entering the game scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameUI.Comics;
using GameUI.Helper;
using HelperSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Tutorials, helper hints, the new-game cutscene and the comics, played through the host's commands.
public class TutorialTests
{
    /// <summary>
    /// Comma-separated phase names; stored as HelperCompletedMessages before GameScene loads, they
    /// mark the opening tutorial as done, the same string form the first test finds TutorialPhase4
    /// in.
    /// </summary>
    const string PlayerWhoFinishedTheTutorial = "TutorialPhase1,TutorialPhase2,TutorialPhase3,TutorialPhase4";

    // The host's boot; the helper's self-made singletons start afresh, as in a new process.
    static List<string> Boot()
    {
        var exceptions = StartTests.Boot();
        // Each closed generic type has its own static _isDestroyed, so the field is reset by
        // reflection on both closed types.
        foreach (var t in new[] { typeof(SingletonMonoBehaviour<HelperController>), typeof(SingletonMonoBehaviour<Core.ScenesHelper>) })
            t.GetField("_isDestroyed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        return exceptions;
    }

    static string Play(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string c in commands) GameHost.Execute(c, output);
        return output.ToString();
    }

    // The text of the helper's message on screen, or null.
    static string Hint()
    {
        // Returns null when no HelperUIView exists, which tests use to see a hint was closed;
        // otherwise the text of the first Text under the view.
        var view = Object.FindObjectOfType<HelperUIView>();
        return view == null ? null : view.GetComponentInChildren<Text>().text;
    }

    static string Tip()
    {
        // Reads the first Text under the TipsController instance, where the island tutorial shows
        // its messages.
        return TipsController.instance.GetComponentInChildren<Text>().text;
    }

    static string Report(HelperEventType e)
    {
        // The event goes into the command as its integer value; for example,
        // Report(HelperEventType.OpenInventory) ends with that member's number.
        return "click GameUI.Helper.HelperUIReporter.ReportEvent " + (int)e;
    }

    [Fact]
    public void ANewGameRunsTheCutsceneWhoseHintsATapADragAndTheUseButtonComplete()
    {
        var exceptions = Boot();

        // 700 frames after NewGame, the cutscene is loaded, the player object is inactive and the
        // first hint is shown.
        Play("frames 20", "click LevelLoader.NewGame GameScene", "frames 700");
        Assert.True(SceneManager.GetSceneByName("NewGameCutscene").isLoaded);
        Assert.False(PlayerStats.instance.gameObject.activeInHierarchy);
        Assert.Equal("Slide the joystick to move.", Hint());

        // A tap on the left of the screen and 400 frames are enough to complete the first phase
        // here.
        Play("mouse down 200 200", "mouse up 200 200", "frames 400");
        Assert.True(HelperController.Instance.IsComplete(HelperMessageType.TutorialPhase1));
        Play("frames 400");
        Assert.Equal("Slide on the right side of the screen to look around.", Hint());
        var cutscenePlayer = Object.FindObjectOfType<Player_Scr>();
        // The cutscene player's _minY and _maxY are overwritten through JsonUtility before the
        // look input is applied.
        JsonUtility.FromJsonOverwrite("{\"_minY\":-60,\"_maxY\":60}", cutscenePlayer);
        Play("axis MouseTouchX -90", "frames 20", "axis MouseTouchX 0");
        Assert.InRange(cutscenePlayer.camTrans.eulerAngles.y, 290f, 359f);   // his head turned left past straight ahead

        // A press held 50 frames on the right part of the screen, then released, completes the
        // look phase and brings up the chest hint.
        Play("mouse down 900 300", "frames 50", "mouse up 900 300", "frames 300");
        Assert.Equal("Tap the action button to open the chest.", Hint());
        Transform use = InterfaceController.Instance._playerControls.use.transform;
        Assert.Equal(HelperController.Instance.UIController.ParentForExternalUI, use.parent);   // the helper lifts the use button onto its canvas

        Play("click UserControl.Use", "frames 300");
        Assert.Equal("Well done! Now survive on the island.", Hint());
        // The last hint pauses the game at time scale 0 and turns the real player on above the
        // sea.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PlayerStats.instance.gameObject.activeInHierarchy);
        Assert.True(PlayerStats.instance.transform.position.y > 10f);   // left where the cutscene ends: on the land, not under the sea

        // Closing the hint restores time scale 1, returns the use button to the interface and
        // marks the tutorial complete.
        Play("click GameUI.Helper.HelperUIView.Btn_close", "frames 5");
        Assert.Null(Hint());
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(InterfaceController.Instance.transform, use.parent);   // and puts it back
        Assert.True(HelperController.Instance.IsTutorialCompleted);
        Assert.Contains("TutorialPhase4", PlayerPrefs.GetString("HelperCompletedMessages"));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TheMovementHintWaitsForSevenMetresAndTheLookHintForTheFingerToLift()
    {
        var exceptions = Boot();
        // From here the joystick is held and Vertical is 1, so the player walks while frames run.
        Play("frames 20", "click LevelLoader.NewGame GameScene", "frames 700", "mouse down 200 200", "axis Vertical 1");

        Play("frames 100");   // 3 m
        Assert.False(HelperController.Instance.IsComplete(HelperMessageType.TutorialPhase1));
        Play("frames 150");   // past 7 m, before the 7 s timer
        Assert.True(HelperController.Instance.IsComplete(HelperMessageType.TutorialPhase1));
        Play("axis Vertical 0", "mouse up 200 200");

        Play("frames 500");
        Assert.Equal("Slide on the right side of the screen to look around.", Hint());
        Input.touchCount = 1;   // a finger on the screen, no mouse
        Play("frames 200");
        // While touchCount is 1, the look phase stays incomplete after 200 frames and completes
        // within the next 60.
        Assert.False(HelperController.Instance.IsComplete(HelperMessageType.TutorialPhase2));
        Play("frames 60");
        Assert.True(HelperController.Instance.IsComplete(HelperMessageType.TutorialPhase2));
        Input.touchCount = 0;
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AHintShowsWhenItsEventComesAndNeverAgainOnceCompleted()
    {
        var exceptions = Boot();
        PlayerPrefs.SetString("HelperCompletedMessages", PlayerWhoFinishedTheTutorial);

        // The OpenInventory hint shows and counts as complete at once; after it is closed,
        // reporting the same event again shows nothing and time runs at 1.
        Play("frames 20", "click LevelLoader.LoadLevelUnstatic GameScene", "frames 100", Report(HelperEventType.OpenInventory), "frames 80");
        Assert.Equal("Tap an item to see what you can do with it.", Hint());
        Assert.True(HelperController.Instance.IsComplete(HelperMessageType.OpenInventory));

        Play("click GameUI.Helper.HelperUIView.Btn_close", Report(HelperEventType.OpenInventory), "frames 60");
        Assert.Null(Hint());
        Assert.Equal(1f, Time.timeScale);

        InventoryDB.inventoryDB.AddItem((int)GameItems.AllItems.MakeshiftStoneAxe, 1);   // the inventory tab shows an axe
        InterfaceController.Instance.InventroyTab.SetActive(true);
        Play("frames 80");
        Assert.Equal("You have something to equip: tap it.", Hint());
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TheEquipHintWhoseTabClosesBeforeItsHighlightAndTheMovementHintWithNoCutsceneGoOn()
    {
        var exceptions = Boot();
        PlayerPrefs.SetString("HelperCompletedMessages", PlayerWhoFinishedTheTutorial);
        Play("frames 20", "click LevelLoader.LoadLevelUnstatic GameScene", "frames 100");
        InventoryDB.inventoryDB.AddItem((int)GameItems.AllItems.MakeshiftStoneAxe, 1);
        InterfaceController.Instance.InventroyTab.SetActive(true);
        // Frames advance one at a time so the tab can be closed as soon as the equip hint
        // completes; the test passes if that logs no exception.
        for (int i = 0; i < 80 && !HelperController.Instance.IsComplete(HelperMessageType.HasItemToEquip); i++) Play("frames 1");
        InterfaceController.Instance.InventroyTab.SetActive(false);   // closed before the highlight finds its slot
        Play("frames 20");
        Assert.Empty(exceptions);

        exceptions = Boot();   // the movement hint, reported in GameScene: no cutscene to measure the walk
        Play("frames 20", "click LevelLoader.LoadLevelUnstatic GameScene", "frames 100", Report(HelperEventType.TutorialPhase1), "frames 80");
        Assert.Equal("Slide the joystick to move.", Hint());
        // Holding the joystick for 400 frames completes the movement phase without a cutscene.
        Play("mouse down 200 200", "frames 400", "mouse up 200 200");
        Assert.True(HelperController.Instance.IsComplete(HelperMessageType.TutorialPhase1));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AHintThatCompletesLinkedOnesShowsFirstAndTheLinkedOnesNever()
    {
        var exceptions = Boot();
        PlayerPrefs.SetString("HelperCompletedMessages", PlayerWhoFinishedTheTutorial);

        // Three events are reported together. The workbench hint shows first, the weapons hint
        // follows once it is closed, and InventoryOpenEat is completed without ever being shown.
        Play("frames 20", "click LevelLoader.LoadLevelUnstatic GameScene", "frames 100",
            Report(HelperEventType.InventoryOpenWeapons), Report(HelperEventType.InventoryOpenEat), Report(HelperEventType.WorkbenchEatPlaced), "frames 80");
        Assert.Equal("Cook food at the kitchen table.", Hint());

        Play("click GameUI.Helper.HelperUIView.Btn_close", "frames 100");
        Assert.Equal("Here are your weapons: tap one to equip it.", Hint());
        Play("click GameUI.Helper.HelperUIView.Btn_close", "frames 60");
        Assert.Null(Hint());
        Assert.True(HelperController.Instance.IsComplete(HelperMessageType.InventoryOpenEat));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void WithTheHelperDisabledNoHintShowsAfterTheTutorial()
    {
        var exceptions = Boot();
        PlayerPrefs.SetString("HelperCompletedMessages", PlayerWhoFinishedTheTutorial);
        Play("frames 20", "click LevelLoader.LoadLevelUnstatic GameScene", "frames 100");

        JsonUtility.FromJsonOverwrite("{ \"_isHelperEnabled\": false }", HelperController.Instance);   // as the configuration would say
        Play(Report(HelperEventType.OpenInventory), "frames 60");
        Assert.Null(Hint());
        // A disabled helper leaves the event incomplete as well as hidden.
        Assert.False(HelperController.Instance.IsComplete(HelperMessageType.OpenInventory));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ComicSwipesTurnThePagesAndTheDotsFollowWhileShortOnesAreIgnored()
    {
        var exceptions = Boot();
        // 50 frames after NewGame the comics are on screen, with one toggle dot for each of the
        // three pages.
        Play("frames 20", "click LevelLoader.NewGame GameScene", "frames 50");
        var comics = Object.FindObjectOfType<ComicsUIView>();
        Toggle[] dots = Object.FindObjectOfType<ComicsPageUIController>().GetComponentsInChildren<Toggle>();
        Assert.Equal(3, dots.Length);
        Assert.True(dots[0].isOn);

        // A 400-pixel drag to the left turns to the next page; a 50-pixel drag leaves the page as
        // it is; a 400-pixel drag to the right turns back.
        Play("mouse down 700 300", "mouse move 300 300", "mouse up 300 300");
        Assert.Equal(1, comics.CurrentSlideID);
        Assert.True(dots[1].isOn);
        Assert.False(dots[0].isOn);
        Assert.Contains("Comics/Slide2 []", GameHost.State());
        Assert.DoesNotContain("Comics/Slide1 []", GameHost.State());

        Play("mouse down 300 300", "mouse move 350 300", "mouse up 350 300");
        Assert.Equal(1, comics.CurrentSlideID);

        Play("mouse down 300 300", "mouse move 700 300", "mouse up 700 300");
        Assert.Equal(0, comics.CurrentSlideID);
        Assert.True(dots[0].isOn);
        Assert.False(dots[1].isOn);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TheIslandTutorialAdvancesOnThePlayersActionsToTheGameScene()
    {
        var exceptions = Boot();
        int cubeEntered = 0;
        System.Action onCube = () => cubeEntered++;
        // A plain delegate survives DropDeadHandlers, so it is removed by hand at the end of the
        // test.
        TriggerScript.cubeEnter += onCube;

        Play("frames 20", "click LevelLoader.NewGame TutorialEvolve", "frames 300");
        Assert.Equal("Tap the action button to interact with environment.", Tip());
        Play("click UserControl.Use", "frames 100");
        Assert.Equal("Slide to move.", Tip());
        Assert.True(cubeEntered > 0);
        Play("axis Horizontal 1", "axis Vertical 1", "frames 60", "axis Horizontal 0", "axis Vertical 0");
        Assert.Equal("Slide to Rotate.", Tip());
        Play("axis MouseTouchX 1", "axis MouseTouchY 1", "frames 40", "axis MouseTouchX 0", "axis MouseTouchY 0", "frames 200");
        Assert.Equal("Tap the enemy to attack.", Tip());
        // The attack tip slows time to 0.05 while the lion approaches.
        Assert.Equal(0.05f, Time.timeScale);
        Play("frames 600");   // the lion comes within 3 m of the player, then takes his blows: taps, each landing at its clip's marker
        for (int i = 0; i < 10; i++)
            Play("mouse move 640 360", "button Pickup down", "frames 2", "button Pickup up", "frames 2", "anim Player AttackMarker 1", "frames 2", "anim Player AttackMarker 0", "frames 2");
        Play("frames 250");
        Assert.Equal("It seems there is a cave forward!", Tip());
        // Crouching and standing up at the cave moves the tutorial on to the cube.
        Play("click UserControl.SetCrouch true", "click UserControl.SetCrouch false", "frames 50");
        Assert.Equal("Take the cube.", Tip());
        Play("click UserControl.Use", "frames 60", "click ItemDescription.SetDescription 76", "click ItemDescription.CloseDescription", "frames 100");
        Assert.Equal(1, InventoryDB.inventoryDB.GetRecord((int)GameItems.AllItems.TeleportCube).count);   // the cube lying in the cave
        Assert.Equal("Leave the cave and come to boat.", Tip());

        Play("axis Vertical -1", "frames 100", "axis Vertical 0", "click UserControl.Use", "frames 200");   // back to the boat, still facing the lion
        TriggerScript.cubeEnter -= onCube;
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // The end of the island tutorial saves 1 under the Tutorial key and opens GameScene.
        Assert.Equal(1f, PlayerPrefs.GetFloat("Tutorial", 0f));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TheFirstSessionAsksForTheSensitivityAndItsPagesTurnAndTheLastOneHides()
    {
        var exceptions = Boot();
        Play("frames 20", "click LevelLoader.LoadLevelUnstatic GameScene", "frames 460");   // the third-person camera's intro (8 s) first
        Assert.Contains("TutorialSystem/sensetivityCanvas []", GameHost.State());
        Assert.DoesNotContain("InterfaceController/PlayerCanvas []", GameHost.State());
        // Once the sensitivity is set, the player canvas appears.
        Play("click TutorialSystem.SetSensetivityFlag true", "frames 2");
        Assert.Contains("InterfaceController/PlayerCanvas []", GameHost.State());

        // Two NextStep clicks go from the first page to the third; a further click hides the last
        // page and leaves none.
        Play("click TutorialSystem.NextStep 1", "click TutorialSystem.NextStep 1");
        Assert.Contains("TutorialSystem/Panel3 []", GameHost.State());
        Assert.DoesNotContain("TutorialSystem/Panel1 []", GameHost.State());

        Play("click TutorialSystem.NextStep 1");
        Assert.DoesNotContain("TutorialSystem/Panel", GameHost.State());

        EngineHost.Reset(); StartTests.DropDeadHandlers(); GameHost.Boot();   // a later launch on the same data folder shows no page
        Play("frames 20", "click LevelLoader.LoadLevelUnstatic GameScene", "frames 460");
        Assert.DoesNotContain("TutorialSystem/Panel", GameHost.State());
        Assert.Empty(exceptions);
    }
}
