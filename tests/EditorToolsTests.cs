/*
 * Drives the editor tools through host commands and checks what they leave on disk and in the
 * scene. Each test boots the game with StartTests.Boot, sends text commands through Click, and
 * advances the engine with EngineHost.Frames. Each test expects the list that Boot returns to be
 * empty at the end. The shot and camera tests load the EditorTools scene first and let it settle
 * for 100 frames. The other tests build the component they need on a new GameObject.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The editor tools, as they stand in the editor's scene (the host's scene EditorTools holds them, some tests build one by code),
// each run through the host's click (the inspector's checkbox or context-menu item) or its custom inspector.
public class EditorToolsTests
{
    /// <summary>
    /// Runs a single host command into its own StringWriter and returns only that command's reply,
    /// so a test can compare or search it on its own.
    /// </summary>
    static string Click(string command)
    {
        var output = new StringWriter();
        GameHost.Execute(command, output);
        return output.ToString();
    }

    [Fact]
    public void ScreenShoterWritesAShotAndAFrontAndASideShotOfEachObjectShownAlone()
    {
        var exceptions = StartTests.Boot();
        // Loads the EditorTools scene, whose objects (Axe, Bow, FlyCamera, SimpleNav) the tests
        // find by name.
        Click("click LevelLoader.LoadLevelUnstatic EditorTools");
        EngineHost.Frames(100);

        // Ticking the checkbox replies with one line; carriage returns are stripped so the
        // comparison holds whichever line ending the writer uses.
        Assert.Equal("ticked ScreenShoter.ShotThis\n", Click("click ScreenShoter.ShotThis").Replace("\r", ""));
        Click("click ScreenShoter.Capture");
        EngineHost.Frames(250);   // a second before each of the four shots

        // The whole-view shot from ShotThis, then a front and a side shot for each of the two
        // objects, all expected under persistentDataPath with a capital PNG extension.
        foreach (string shot in new[] { "ShotThis0", "Axefront", "Axeside", "Bowfront", "Bowside" })
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, shot + ".PNG")), shot);
        // GameObject.Find returns only active objects, so null here means Axe was deactivated,
        // while Bow, shot last, is still active.
        Assert.Null(GameObject.Find("Axe"));   // shown alone, then hidden for the next
        Assert.True(GameObject.Find("Bow").activeSelf);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TextureResizerResizesEachTextureToTheMultipleOfFourOfItsOwnSides()
    {
        var exceptions = StartTests.Boot();
        var resizer = new GameObject("TextureResizer").AddComponent<TextureResizer>();
        // Sizes chosen so each side rounds up to the next multiple of four: 10x6 becomes 12x8,
        // 8x14 becomes 8x16 and 9x7 becomes 12x8, while a side already at 8 stays 8.
        resizer.textures = new[] { new Texture2D(10, 6), new Texture2D(8, 14), new Texture2D(9, 7) };

        Click("click TextureResizer.resize");

        // Width and height of each texture are flattened in texture order, width first, to match
        // the expected list.
        Assert.Equal(new[] { 12, 8, 8, 16, 12, 8 }, resizer.textures.SelectMany(t => new[] { t.width, t.height }));
        Assert.All(resizer.textures, t => Assert.Equal(TextureFormat.ETC2_RGBA8, t.format));
        // The resize field acts as a one-shot button: clicking it runs the resize and the tool
        // clears it again.
        Assert.False(resizer.resize);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void SpawnForIdSavesItsSpawnPointsAndLoadsThemBack()
    {
        var exceptions = StartTests.Boot();
        var spawns = new GameObject("SpawnForID").AddComponent<SpawnForID>();
        // One record set before Start, so Start has a table to write when no file exists yet.
        spawns.SpawnRecords = new List<SpawnRecord> { new SpawnRecord { Id = 3, X = 1f, Y = 2f, Z = 3f } };
        EngineHost.Frame();   // Start: no file yet, so it saves the records
        spawns.SpawnRecords.Add(new SpawnRecord { Id = 7, X = -4f, Y = 0.5f, Z = 9f });
        // Save writes both records: the one Start saved and the one added after it.
        Click("click SpawnForID.Save");

        // A second SpawnForID with an empty table; its Start must leave the existing file alone,
        // or the load below would find nothing.
        var other = new GameObject("Other").AddComponent<SpawnForID>();
        other.SpawnRecords = new List<SpawnRecord>();
        EngineHost.Frame();   // Start: the file exists, so the empty table does not replace it
        // Clearing the list makes sure LoadSpawnTable rebuilds it from the file instead of keeping
        // the records in memory.
        spawns.SpawnRecords = null;
        Click("click SpawnForID.LoadSpawnTable");

        Assert.Equal(new[] { 3, 7 }, spawns.SpawnRecords.Select(r => r.Id));
        // spawnPoint is expected to be built from the record's X, Y and Z.
        Assert.Equal(new Vector3(-4f, 0.5f, 9f), spawns.SpawnRecords[1].spawnPoint);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TheLoggersInspectorListsTheMissedKeysAndItsUndoForgetsOne()
    {
        var exceptions = StartTests.Boot();
        // Two lookups of keys the localization lacks; the logger's inspector lists each missed key
        // with an UNDO action beside it.
        Localization.GetValueWithinCategory("Game.", "NoSuchKey");
        Localization.GetValueWithinCategory("Game.", "NorThis");
        Assert.Contains("NorThis  [UNDO]", Click("inspect LocalizationLogger"));

        // UNDO 2 is expected to forget NorThis, the second key missed here, while NoSuchKey stays.
        Click("inspect LocalizationLogger UNDO 2");

        // Missed keys persist in missedLocalizationKeys.txt, so the undo must remove the entry
        // from the file as well as from the inspector.
        string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "missedLocalizationKeys.txt"));
        Assert.Contains("NoSuchKey", file);
        Assert.DoesNotContain("NorThis", file);
        Assert.DoesNotContain("NorThis", Click("inspect LocalizationLogger"));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TheFlyCameraShakesNearTheQuakeAndInTheZoneAndTheAgentWalksToItsTarget()
    {
        var exceptions = StartTests.Boot();
        Click("click LevelLoader.LoadLevelUnstatic EditorTools");
        EngineHost.Frames(100);
        // The shake is read from the fly camera's first child, whose local rotation is zero while
        // it is still.
        Transform fly = GameObject.Find("FlyCamera").transform, camera = fly.GetChild(0);
        Assert.Equal(Vector3.zero, camera.localEulerAngles);
        // While the scene loaded, the navigation agent is expected to have walked to within 0.1 of
        // (3, 0, 3).
        Assert.True(Vector3.Distance(new Vector3(3f, 0f, 3f), GameObject.Find("SimpleNav").transform.position) < 0.1f);

        fly.position = new Vector3(0f, 0f, 15f);   // 5 m from the quake
        EngineHost.Frames(5);
        Assert.NotEqual(Vector3.zero, camera.localEulerAngles);
        fly.position = new Vector3(0f, 0f, 40f);   // in the zone, far from the quake
        EngineHost.Frames(60);
        Assert.NotEqual(Vector3.zero, camera.localEulerAngles);
        // At z 80 the camera is out of the zone and far from the quake; after 200 frames the shake
        // is expected to have died away.
        fly.position = new Vector3(0f, 0f, 80f);
        EngineHost.Frames(200);
        Assert.Equal(Vector3.zero, camera.localEulerAngles);
        // Holding left shift brings the shake back within a single frame, even out of the zone.
        Click("key LeftShift down");
        EngineHost.Frames(1);
        Assert.NotEqual(Vector3.zero, camera.localEulerAngles);
        Assert.Empty(exceptions);
    }
}
