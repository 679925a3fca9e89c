using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AssetBundles;
using Core.PrivacyPolicy;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The server config (Verify), the content download (ContentManager) and the world streaming (LocationManager_v2), against
// the servers stand-in started in-process on free ports.
public class ContentTests : IDisposable
{
    /// <summary>
    /// Receives the text written by every GameHost.Execute and GameHost.Run call in a test.
    /// </summary>
    readonly StringWriter _output = new StringWriter();
    /// <summary>
    /// Holds log messages in arrival order from the moment Boot subscribes; tests wait on markers
    /// in it such as "InitializeConfig finished".
    /// </summary>
    readonly List<string> _log = new List<string>();

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", null);   // the other tests run offline
    }

    // The servers stand-in on a copy of its content folder (edited by the test), and the host map pointing the game at it.
    static Servers StartServers(Action<string> editContent = null)
    {
        // Each call copies into a new temp folder, so edits made by one test never reach the
        // shipped content or another test.
        string folder = Directory.CreateTempSubdirectory("content").FullName;
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "content"), "*", SearchOption.AllDirectories))
        {
            // Keeps the subfolder layout: content/bundles/2/Properties/globalMap.xml is copied to
            // folder/bundles/2/Properties/globalMap.xml.
            string copy = Path.Combine(folder, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "content"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // The edit runs after the copy and before the servers start, so the servers serve the
        // edited files.
        if (editContent != null) editContent(folder);
        // SERVERS_CONTENT is set only around Servers.Start and is cleared right after, so it does
        // not carry over to later starts.
        Environment.SetEnvironmentVariable("SERVERS_CONTENT", folder);
        Servers servers = Servers.Start(true);
        Environment.SetEnvironmentVariable("SERVERS_CONTENT", null);
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", servers.HostMap);
        return servers;
    }

    List<string> Boot()
    {
        List<string> exceptions = StartTests.Boot();
        // Subscribes after StartTests.Boot returns, so messages logged during the boot itself are
        // not in _log.
        Application.logMessageReceived += (text, stack, type) => _log.Add(text);
        return exceptions;
    }

    // Frames until the condition holds; the downloads take real time.
    void RunUntil(Func<bool> done)
    {
        // Runs at most 1000 rounds of 5 frames plus a 5 ms sleep, which is up to 5000 frames and
        // about 5 s of sleeping before giving up.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            GameHost.Execute("frames 5", _output);
            Thread.Sleep(5);
        }
        // A condition that never holds fails the test here instead of letting it continue.
        Assert.True(done());
    }

    static string ContentFile(string folder, string name)
    {
        return Path.Combine(folder, "bundles", "2", "Properties", name);
    }

    [Fact]
    public void VerifyLoadsTheServerConfigIntoEndpointsAndThePrivacyPolicyWaitsForTheAgreement()
    {
        using (Servers servers = StartServers())
        {
            var exceptions = Boot();
            // The endpoint, timer and cross-promo values below can only be read after the server
            // config has loaded.
            RunUntil(() => Verify.Instance.JsonLoaded);

            Assert.Equal("127.0.0.1", Verify.Instance.PrimaryBundleServer.IPAdress);
            Assert.Equal(servers.Ports["Bundles"], Verify.Instance.PrimaryBundleServer.Port);
            Assert.Equal(servers.Ports["Ratings"], Verify.Instance.SecondaryRatingServer.Port);
            Assert.Equal(60, Verify.Instance.Timers.VerifyPaymentTime);
            // The cross-promo URL is built on the bundle server's host and port, so it changes
            // with the free port chosen for Bundles.
            Assert.Equal("http://127.0.0.1:" + servers.Ports["Bundles"] + "/?file=CrossPromo/BannersConfig", Verify.Instance.CrossPromo.ConfigUrl);
            var privacy = UnityEngine.Object.FindObjectOfType<PrivacyPolicyController>();
            Assert.False(privacy.IsAgreementConfirmed);
            // The agreement text from the server config is on screen before the player agrees.
            Assert.Contains("text: " + Verify.Instance.PrivacyPolicy.Agreement.Text, GameHost.State());

            // Pressing the agree button confirms the agreement, stores the agreed version 1 and
            // removes the button from the screen.
            GameHost.Execute("press PrivacyPolicyController/_agreeButton", _output);

            Assert.True(privacy.IsAgreementConfirmed);
            Assert.Equal(1, PlayerPrefs.GetInt("PrivacyPolicyAgreedVersion"));
            Assert.DoesNotContain("_agreeButton", GameHost.State());
            Assert.Empty(exceptions);
        }
    }

    [Fact]
    public void ContentManagerFetchesTheContentConfigWritesTheDataFilesAndLoadsTheBaseBundles()
    {
        using (Servers servers = StartServers())
        {
            var exceptions = Boot();
            Canvas screen = GameObject.Find("ContentDownloadIndicator").GetComponent<Canvas>();
            RunUntil(() => !screen.enabled);   // the download screen closes once all bundles are in
            GameHost.Execute("frames 1", _output);   // the version is saved the frame after the base bundles start

            Assert.True(AssetBundleManager.IsBundleLoaded("island_east"));
            Assert.Equal("100%", GameObject.Find("ContentDownloadIndicator/_progressText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(ContentManager.connected);
            Assert.Equal(1, ContentManager.Instance.ConfigVersion);
            // The data file is saved in persistentDataPath under its config name with a leading
            // underscore, and its text must match the served file exactly.
            Assert.Equal(File.ReadAllText(ContentFile(servers.ContentFolder, "globalMap.xml")),
                File.ReadAllText(Path.Combine(Application.persistentDataPath, "_globalMap.xml")));
            // This saved config is what a later run falls back to when the server has none, as the
            // next test shows.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "config")));
            Assert.NotNull(AssetBundleManager.AssetBundleManifestObject);
            Assert.Equal(1, PlayerPrefs.GetInt("version"));
            Assert.Empty(exceptions);
        }
    }

    [Fact]
    public void ContentConfigThatFailsFallsBackToTheSavedConfigThenToTheStreamingAssetsOne()
    {
        // no content config on the server: the config saved by an earlier run
        using (StartServers(folder => File.Delete(ContentFile(folder, "ContentManagerConfig.txt"))))
        {
            Boot();
            // The saved config is written after Boot but before any frame runs. Its version 5
            // tells it apart from the shipped config's version 1.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "config"), "{\"version\":5,\"configs\":[],\"manifest\":\"/Android\",\"baseBundles\":[]}");
            RunUntil(() => _log.Contains("InitializeConfig finished"));

            Assert.Equal(5, ContentManager.Instance.ConfigVersion);
            // The fetch failed, so the manager reports that it is not connected even though it
            // found a config.
            Assert.False(ContentManager.connected);
        }
        // a content config that is no JSON, and none saved: the one in StreamingAssets
        using (StartServers(folder => File.WriteAllText(ContentFile(folder, "ContentManagerConfig.txt"), "<html>busy</html>")))
        {
            // Cleared so that the first block's "InitializeConfig finished" does not end the wait
            // at once.
            _log.Clear();
            Boot();
            RunUntil(() => _log.Contains("InitializeConfig finished"));

            Assert.Contains("Get Presetted Config", _log);
            Assert.Equal(1, ContentManager.Instance.ConfigVersion);
            // The preset config is used without fetching any data files, so no _globalMap.xml is
            // written.
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "_globalMap.xml")));
        }
    }

    [Fact]
    public void DataFileNamedOutsideTheDataFolderIsRefused()
    {
        // Two entries share one key: the first names a path that climbs out of the data folder
        // with "..", and the second names a valid file.
        using (StartServers(folder => File.WriteAllText(ContentFile(folder, "ContentManagerConfig.txt"),
            "{\"version\":1,\"configs\":[{\"key\":\"/Properties/globalMap.xml\",\"value\":\"../escaped.xml\"},"
            + "{\"key\":\"/Properties/globalMap.xml\",\"value\":\"_globalMap.xml\"}],\"manifest\":\"/Android\",\"baseBundles\":[]}")))
        {
            Boot();
            // The "version" key is saved after the data files are handled, so waiting for it means
            // both entries were processed.
            RunUntil(() => PlayerPrefs.HasKey("version"));

            // Nothing is written one level above persistentDataPath.
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "..", "escaped.xml")));
            // The valid entry is still written, so the refusal skips only the bad entry.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "_globalMap.xml")));
            Assert.Contains(_log, l => l.Contains("invalid save name ../escaped.xml"));
        }
    }

    [Fact]
    public void WithTheServersDownTheMenuStartsOfflineAndTheGameStreamsTheShippedMap()
    {
        // Binding to port 0 and stopping at once yields a free port with nothing listening, so
        // connections to it are refused.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        // The host map points the game at the closed port, and no servers are started in this
        // test.
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", "203.0.113.10=127.0.0.1:" + port);
        var exceptions = Boot();
        // The nullable stays null until OnJsonLoaded fires, then holds the reported success; the
        // handler is removed right after so it cannot fire into later tests.
        bool? loaded = null;
        Action<bool> heard = ok => loaded = ok;
        Verify.OnJsonLoaded += heard;
        RunUntil(() => loaded != null);
        Verify.OnJsonLoaded -= heard;

        Assert.False(loaded.Value);
        Assert.False(Verify.Instance.JsonLoaded);
        Assert.False(ContentManager.connected);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "config")));

        // The script starts a new game, runs 100 frames and quits.
        GameHost.Run(new StringReader("click LevelLoader.NewGame GameScene\nframes 100\nquit\n"), _output);

        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // The home island streams from the shipped content, while island_east, which is only in
        // the bundles, stays unloaded.
        Assert.True(SceneManager.GetSceneByName("island_home").isLoaded);
        Assert.False(SceneManager.GetSceneByName("island_east").isLoaded);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AnIslandWhoseManifestFailedAsksOnceToRetryAndTheRetryLoadsItOnce()
    {
        // The manifest path is set inside the edit callback so the test can move the file back
        // later.
        string manifest = null;
        using (StartServers(folder => {
            File.WriteAllText(ContentFile(folder, "ContentManagerConfig.txt"), "{\"version\":1,\"configs\":[],\"manifest\":\"/Android\",\"baseBundles\":[]}");
            manifest = Path.Combine(folder, "bundles", "2", "Android", "Android");
            File.Move(manifest, manifest + ".away");   // the manifest download fails
        }))
        {
            var exceptions = Boot();
            // Waits until the failed manifest download is logged before continuing the game.
            RunUntil(() => _log.Exists(l => l.Contains("InitializeManifest Error")));
            GameHost.Execute("click LevelLoader.LoadLevelUnstatic GameScene", _output);
            GameHost.Execute("frames 100", _output);
            // Counts only island_east loads after this point; the handler is removed before the
            // count is checked.
            int loads = 0;
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) => { if (scene.name == "island_east") loads++; };
            SceneManager.sceneLoaded += loaded;

            PlayerStats.instance.transform.position = new Vector3(150, 0, 0);   // a walk east: the new island's question, then the retry's
            GameHost.Execute("frames 5", _output);
            // The dialog's action button retries while the manifest is still missing, so this
            // retry fails again.
            GameHost.Execute("press ErrorDialog/panel/ActionButton", _output);
            GameHost.Execute("frames 5", _output);
            // After 50 more frames the number of "SetError" messages has not grown, so a failed
            // retry asks once and does not repeat the question on its own.
            int asked = _log.FindAll(l => l == "SetError").Count;
            GameHost.Execute("frames 50", _output);
            Assert.Equal(asked, _log.FindAll(l => l == "SetError").Count);

            // With the manifest restored, the next retry press succeeds.
            File.Move(manifest + ".away", manifest);
            GameHost.Execute("press ErrorDialog/panel/ActionButton", _output);
            RunUntil(() => SceneManager.GetSceneByName("island_east").isLoaded);
            GameHost.Execute("frames 50", _output);
            SceneManager.sceneLoaded -= loaded;
            // Exactly one island_east load, although the retry was pressed twice.
            Assert.Equal(1, loads);
            Assert.Empty(exceptions);
        }
    }

    [Fact]
    public void WalkingAcrossASegmentBorderLoadsTheNextIslandAndUnloadsTheFarOnes()
    {
        using (StartServers(folder => File.WriteAllText(ContentFile(folder, "ContentManagerConfig.txt"),
            "{\"version\":1,\"configs\":[],\"manifest\":\"/Android\",\"baseBundles\":[\"island_east\"]}")))   // no data files: the bundle comes at once
        {
            var exceptions = Boot();
            // With no data files to fetch, the base bundle island_east loads directly.
            RunUntil(() => AssetBundleManager.IsBundleLoaded("island_east"));
            GameHost.Execute("frames 1", _output);
            Assert.Equal("100%", GameObject.Find("ContentDownloadIndicator/_progressText").GetComponent<UnityEngine.UI.Text>().text);
            // Counts levelLoaded events raised while the saved game is continued; the handler is
            // removed before the count is checked.
            int levelLoaded = 0;
            Action raised = () => levelLoaded++;
            SaveController.levelLoaded += raised;
            GameHost.Execute("click LevelLoader.LoadLevelUnstatic GameScene", _output);   // continue: no new-game cutscene
            GameHost.Execute("frames 100", _output);
            SaveController.levelLoaded -= raised;

            Assert.Equal(1, levelLoaded);
            // At the start point the home island and its west and south neighbours are loaded;
            // east and the loading scene are not.
            Assert.True(SceneManager.GetSceneByName("island_home").isLoaded);
            Assert.True(SceneManager.GetSceneByName("island_west").isLoaded);
            Assert.True(SceneManager.GetSceneByName("island_south").isLoaded);
            Assert.False(SceneManager.GetSceneByName("island_east").isLoaded);
            Assert.False(SceneManager.GetSceneByName("loadingScene").isLoaded);
            Assert.True(ContentManager.Instance.indicatior != null);   // the download screen, kept across scenes with the content manager

            PlayerStats.instance.transform.position = new Vector3(150, 0, 0);   // a walk east over the border of the home segment
            GameHost.Execute("frames 1", _output);

            // One frame is enough to unload the far islands, while the east island loads
            // asynchronously and is waited for below.
            Assert.False(SceneManager.GetSceneByName("island_west").isLoaded);
            Assert.False(SceneManager.GetSceneByName("island_south").isLoaded);
            RunUntil(() => SceneManager.GetSceneByName("island_east").isLoaded);
            Assert.True(SceneManager.GetSceneByName("island_home").isLoaded);
            Assert.Empty(exceptions);
        }
    }
}
