/*
 * Drives the booted game through GameHost commands and checks its services: switching language and
 * falling back to another text, cross-promo banners fetched from an in-process Servers instance,
 * pushes that grant the daily bonus, one-time analytics events, error reports to the platform's
 * crash logger, the Google Play connection and the menu hint. Each test boots a fresh engine and
 * data folder through StartTests.Boot. Restart keeps that folder, so saved PlayerPrefs and files
 * outlive it as they would a relaunch. Promo tests start the servers before Boot so GAME_HOST_MAP
 * points the game at them, and each served request is queued for the assertions to count.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GALMEZA.CrossPromo;
using GALMEZA.Services.DailyBonus;
using LocalizationHelpers;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Localization, cross-promo banners, push and daily bonus, analytics, crash logging and Google Play in the menu the scene
// table builds; the cross-promo against the servers stand-in started in-process on free ports.
public class ServicesTests : IDisposable
{
    /// <summary>
    /// Takes the output of the frame commands that RunUntil issues; nothing reads it back.
    /// </summary>
    readonly StringWriter _output = new StringWriter();
    /// <summary>
    /// Text of each log message received after Boot or Restart, appended by the handler each of
    /// them attaches; tests search it for lines the game or engine logged.
    /// </summary>
    readonly List<string> _log = new List<string>();
    /// <summary>
    /// Concurrent because servers.Log enqueues into it directly while the test reads and counts it
    /// between frames.
    /// </summary>
    readonly ConcurrentQueue<string> _served = new ConcurrentQueue<string>();

    /// <summary>
    /// xUnit calls this after every test, so a host map set by StartServers never reaches a later
    /// test.
    /// </summary>
    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", null);   // the other tests run offline
    }

    /// <summary>
    /// Adds this class's log capture to StartTests.Boot, which gives a new data folder and cleared
    /// PlayerPrefs and returns the list that gathers logged exceptions.
    /// </summary>
    List<string> Boot()
    {
        List<string> exceptions = StartTests.Boot();
        Application.logMessageReceived += (text, stack, type) => _log.Add(text);
        return exceptions;
    }

    // Restarts the host on the same data folder.
    void Restart()
    {
        // Unlike Boot, this sets no new GAME_DATA_PATH and deletes no PlayerPrefs, so the locale,
        // cached banners and one-time flags saved before it persist. Dropping dead handlers keeps
        // static events from calling objects that the reset destroyed.
        EngineHost.Reset();
        StartTests.DropDeadHandlers();
        Application.logMessageReceived += (text, stack, type) => _log.Add(text);
        GameHost.Boot();
    }

    /// <summary>
    /// Runs the commands in order and returns their joined output, so a trailing "state" lets a
    /// test search the scene dump.
    /// </summary>
    string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string c in commands) GameHost.Execute(c, output);
        return output.ToString();
    }

    void RunUntil(Func<bool> done)
    {
        // Polls up to 1000 rounds of five frames plus a 5 ms sleep, which gives wall time to the
        // servers and downloads; after that the assertion fails the test if the condition still
        // doesn't hold.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            GameHost.Execute("frames 5", _output);
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    // The servers stand-in on a copy of its content folder, its log kept, and the host map pointing the game at it.
    Servers StartServers(string bannersConfig = null)
    {
        // Copies the whole content tree, keeping its relative layout, into a fresh temp folder so
        // a test can overwrite BannersConfig or delete images without touching the build output.
        string content = Path.Combine(AppContext.BaseDirectory, "content");
        string folder = Directory.CreateTempSubdirectory("content").FullName;
        foreach (string file in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, Path.GetRelativePath(content, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        if (bannersConfig != null) File.WriteAllText(Path.Combine(folder, "CrossPromo", "BannersConfig"), bannersConfig);
        // SERVERS_CONTENT is set only for the call to Servers.Start and cleared right after, while
        // GAME_HOST_MAP stays set for the game until Dispose.
        Environment.SetEnvironmentVariable("SERVERS_CONTENT", folder);
        Servers servers = Servers.Start(true);
        Environment.SetEnvironmentVariable("SERVERS_CONTENT", null);
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", servers.HostMap);
        // From here on, each request the servers log is queued in _served.
        servers.Log = _served.Enqueue;
        return servers;
    }

    static string Config(int version, int percent)
    {
        // A BannersConfig with one active banner. For example, Config(2, 100) gives Version 2 and
        // Percent 100, the version change that makes the game fetch again, while Config(1, 0)
        // gives a banner that must never show.
        return "{\"Version\":" + version + ",\"Application_ID\":1,\"Banners\":[{\"Active\":true,\"Banner_ID\":\"1\",\"Banner_File\":\"CrossPromo/banner_1.png\","
            + "\"Banner_Link\":\"https://play.google.com/store/apps/details?id=com.example.other\",\"Percent\":" + percent + "}]}";
    }

    /// <summary>
    /// Number of served requests for the banner image; an unchanged count shows the game used its
    /// cached copy.
    /// </summary>
    int ImageFetches { get { return _served.Count(l => l.Contains("CrossPromo/banner_1.png")); } }

    // Waits for the server config, agrees to the privacy policy if asked and waits until the cross-promo has loaded its banners.
    PromoDirector AgreeAndLoadPromo()
    {
        // The agree button is pressed only once the server config has loaded. The PromoDirector
        // comes from BannerController's private _promoDirector field by reflection, so the test
        // can wait on BannersLoaded and call LoadAndShow itself.
        RunUntil(() => Verify.Instance.JsonLoaded);
        Do("frames 2", "press PrivacyPolicyController/_agreeButton");
        var controller = UnityEngine.Object.FindObjectOfType<BannerController>();
        var director = (PromoDirector)typeof(BannerController).GetField("_promoDirector", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
        RunUntil(() => director.BannersLoaded);
        Do("frames 2");
        return director;
    }

    [Fact]
    public void ALanguageSwitchChangesTheMenuTextsAndSurvivesARestart()
    {
        var exceptions = Boot();
        Assert.Contains("text: New Game", Do("frames 2", "state"));

        // Index 1 of the dropdown is the Russian entry, as the assertions below show; SetLocale is
        // then clicked with that dropdown to apply it.
        string switched = Do("click Localization/dd:Dropdown.set_value 1", "click Localization.SetLocale dd", "state");   // the menu's language list
        // Restart keeps the data folder, so the texts after it pass only if the chosen locale was
        // saved and read back.
        Restart();
        string restarted = Do("frames 2", "state");

        Assert.Contains("text: Новая игра", switched);
        Assert.Contains("text: Версия 1.0", switched);
        Assert.Contains("text: Новая игра", restarted);
        Assert.Equal("ru", Localization.CurrentLocale);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AnEmptyTextFallsBackToTheDefaultLanguageAnUnknownKeyToTheKeyAndBothAreLogged()
    {
        Boot();
        // Under ru, Menu.Settings is empty, so the English text shows and the key counts as empty;
        // GetTip with an unknown tip returns the tip itself and records the key as missed under
        // Tips.
        string state = Do("click Localization.SetLocale ru", "state");

        Assert.Contains("text: Settings", state);                                   // empty in ru: en-GB's text
        Assert.Equal("Загрузить", Localization.GetValueWithinCategory("Menu.Load"));
        Assert.Equal("No such tip", Localization.GetTip("No such tip"));
        Restart();   // the logger reads back what it wrote
        Do("frames 2");
        Assert.Contains(LocalizationLogger.Instance._emptyKeys, u => u.LanguageKey == "Menu.Settings" && u.LanguageCode == "ru");
        Assert.Contains(LocalizationLogger.Instance._missedKeys, u => u.LanguageKey == "Tips.No such tip");
    }

    [Fact]
    public void ACrossPromoBannerIsLoadedShownCachedClickedAndCountedAndShowsAgainAtTheFirstDeath()
    {
        using (StartServers())
        {
            var exceptions = Boot();
            AgreeAndLoadPromo();
            Assert.Contains("CrossPromo/BannerView/_bannerCanvas", GameHost.State());
            // The downloaded image is saved under the persistent data path as
            // Promo/banners/<Banner_ID>.png.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Promo", "banners", "1.png")));

            Do("click BannerView.Click", "click BannerView.Close");
            // Waits until the servers have logged the click report; the show report for version 1,
            // application 1, banner 1 must be there as well.
            RunUntil(() => _served.Any(l => l.StartsWith("crosspromo click")));
            Assert.Contains("crosspromo show version 1 application 1 banner 1", _served);
            // Opening the banner's link appears as a log line carrying the store URL from the
            // config.
            Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=com.example.other", _log);
            Assert.DoesNotContain("CrossPromo/BannerView/_bannerCanvas", GameHost.State());

            RunUntil(() => AssetBundles.AssetBundleManager.IsBundleLoaded("island_east"));   // the content download is done
            // Once the content bundle is in, the game scene is entered and 1000 damage kills the
            // player, which shows the runtime banner; after this second show the Shows counter in
            // PlayerPrefs is 2.
            Do("click LevelLoader.LoadLevelUnstatic GameScene", "frames 100", "click PlayerStats.GetDamage 1000");
            Assert.Contains("BannerControllerRuntime/_root", GameHost.State());
            Do("press BannerControllerRuntime/_clickButton");
            Assert.DoesNotContain("BannerControllerRuntime/_root", GameHost.State());
            Assert.Equal(2, PlayerPrefs.GetInt("Shows"));
            Assert.Empty(exceptions);
        }
    }

    [Fact]
    public void ABannerWithPercentZeroIsNeverShown()
    {
        // Percent 0 in the served config keeps the banner out of both the menu and the runtime
        // controller, and no show report reaches the servers.
        using (StartServers(Config(1, 0)))
        {
            var exceptions = Boot();
            AgreeAndLoadPromo();

            Assert.DoesNotContain("CrossPromo/BannerView/_bannerCanvas", GameHost.State());
            Assert.Null(BannerControllerRuntime.Instance);
            Assert.DoesNotContain(_served, l => l.StartsWith("crosspromo show"));
            Assert.Empty(exceptions);
        }
    }

    [Fact]
    public void CachedBannersShowWithoutRefetchingUntilTheConfigVersionChanges()
    {
        using (Servers servers = StartServers())
        {
            var exceptions = Boot();
            PromoDirector director = AgreeAndLoadPromo();
            // Only one image fetch is allowed across a second LoadAndShow in this run and a
            // restart, which shows the cached file is reused.
            Assert.Equal(1, ImageFetches);
            director.LoadAndShow();   // loaded again in the same run
            RunUntil(() => _served.Count(l => l.StartsWith("crosspromo show")) == 2);
            Assert.Equal(1, ImageFetches);
            Assert.Empty(exceptions);

            Restart();
            AgreeAndLoadPromo();
            Assert.Equal(1, ImageFetches);
            Assert.Contains("CrossPromo/BannerView/_bannerCanvas", GameHost.State());   // a cached banner counts as loaded

            // Rewrites the config in the servers' copied content folder; the version change alone
            // makes the restarted game fetch the image again.
            File.WriteAllText(Path.Combine(servers.ContentFolder, "CrossPromo", "BannersConfig"), Config(2, 100));
            Restart();
            AgreeAndLoadPromo();
            Assert.Equal(2, ImageFetches);
            // The new config version is saved under this PlayerPrefs key.
            Assert.Equal(2, PlayerPrefs.GetInt("BannerConfigurationVersion1"));
        }
    }

    [Fact]
    public void AGoldPushGrantsTheDaysBonusAndShowsTheDailyBonusAndAClearPushResetsTheDay()
    {
        var exceptions = Boot();

        // A push with gold=1 adds day 0's balance to the wallet, moves CurrentDay to 1 and loads
        // the Daily Bonus scene.
        Do("push gold=1");
        RunUntil(() => Wallet.Instance.Gold > 0);
        Do("frames 2");
        Assert.Equal(DailyBonusData.GetBalance(0), Wallet.Instance.Gold);
        Assert.Equal(1, DailyBonusData.CurrentDay);
        Assert.True(SceneManager.GetSceneByName("Daily Bonus").isLoaded);

        // clr=1 sets the day back to 0 but leaves the gold already granted.
        Do("push clr=1");
        RunUntil(() => DailyBonusData.CurrentDay == 0);
        Assert.Equal(DailyBonusData.GetBalance(0), Wallet.Instance.Gold);

        // CurrentDay reaching 1 again shows gold=1 is still read when the body before it contains
        // a comma.
        Do("push gcm.notification.title=Gift, gcm.notification.body=Hello, friend, gold=1");   // a comma in the shown text
        RunUntil(() => DailyBonusData.CurrentDay == 1);
        Assert.Empty(exceptions);
    }

    /// <summary>
    /// A minimal Portable subtype, so the test can destroy and ask for an instance without touching
    /// the game's own.
    /// </summary>
    class Carried : GALMEZA.Patterns.Portable<Carried> { }

    [Fact]
    public void APortableDestroyedWithItsSceneIsMadeAgainWhenAskedFor()
    {
        Boot();
        // Destroy takes effect at the end of the frame, so one frame runs before Instance is asked
        // for again.
        UnityEngine.Object.Destroy(Carried.Instance.gameObject);
        Do("frames 1");
        Assert.True(Carried.Instance != null);
    }

    [Fact]
    public void AOneTimeDevToDevEventIsSentOnceEvenAfterARestart()
    {
        Boot();
        var go = new GameObject("FirstCraft");
        var analytics = go.AddComponent<DevToDevAnalyticsEvent>();
        analytics.category = "first_craft";
        analytics.OneTimeEvent = true;

        // Sent twice in this run and once after a restart, yet expected in the log just once, so
        // the sent mark must be kept in saved data and not only in memory.
        analytics.BtnSend();
        analytics.BtnSend();
        Restart();
        analytics = new GameObject("FirstCraft").AddComponent<DevToDevAnalyticsEvent>();
        analytics.category = "first_craft";
        analytics.OneTimeEvent = true;
        analytics.BtnSend();

        Assert.Single(_log, "[DevToDev] CustomEvent first_craft");
    }

    [Fact]
    public void AnErrorLogReachesTheCrashLoggerOfThePlatform()
    {
        Boot();
        // Console output is captured around LogError because the crash report shows up as a
        // printed Java call, not as an engine log message.
        TextWriter console = Console.Out, printed = new StringWriter();
        Console.SetOut(printed);
        Debug.LogError("something broke");
        Console.SetOut(console);

        Assert.Contains("[AndroidJava] com.google.firebase.crash.FirebaseCrash.report(java.lang.Exception(something broke, java.lang.Throwable(", printed.ToString());
    }

    [Fact]
    public void TheConnectionIndicatorShowsThePlayersIconOnceSignedIn()
    {
        var exceptions = Boot();

        // Connect is called directly, and two frames let the indicator update before the state
        // dump.
        Singleton<GooglePlayConnection>.Instance.Connect();
        string state = Do("frames 2", "state");

        Assert.Contains("GPConnectionIndicator/iconPanel", state);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GPConnectionIndicator>().icon.sprite);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TheLegacyBannersShowFromTheirConfigsOnceTheServerConfigLoads()
    {
        using (StartServers())
        {
            var exceptions = Boot();
            var banner = GameObject.Find("BannerLoader").GetComponent<UnityEngine.UI.Image>();
            Do("click LegacyBanners/BannerLoader:BannerLoader.UpdateBanner");   // the menu's own banner gives up after 5 s: this one waits
            // Waits until the banner's image is set and its close button appears in the state
            // dump.
            RunUntil(() => banner.sprite != null && Do("state").Contains("BannerListener/_closeButton"));

            // Both the legacy banner config and the game's server config must have been requested
            // from the servers.
            Assert.Contains(_served, l => l.Contains("Banners/BannersConfig"));
            Assert.Contains(_served, l => l.Contains("config/com.DefaultCompany.Game.txt"));
            Assert.Contains("LegacyBanners/BannerLoader/closeButton", Do("state"));

            Sprite fromController = null, fromLoader = null;   // the promo's loaders hand their callers the sprite
            GALMEZA.Banners.BannerController.Instance.LoadBanner("http://203.0.113.8/?file=Banners/banner_1.png", s => fromController = s);
            new GameObject("Loader").AddComponent<GALMEZA.Banners.BannerLoader>().LoadBanner("http://203.0.113.8/?file=Banners/banner_1.png", s => fromLoader = s);
            // The two loaders get the same image URL, and the wait ends only when both callbacks
            // have received a sprite.
            RunUntil(() => fromController != null && fromLoader != null);
            Assert.Equal(4, Texture2D.whiteTexture.width);   // the engine's white texture is left as it was
            Assert.Empty(exceptions);
        }
    }

    [Fact]
    public void MissingLegacyBannerImagesAreAskedForEveryFewSecondsAndTheBannersGiveUpOrAnswerWithoutThem()
    {
        using (Servers servers = StartServers())
        {
            // With these images deleted from the copied content, the servers have no file to
            // return for those requests.
            File.Delete(Path.Combine(servers.ContentFolder, "Banners", "banner_1.png"));
            File.Delete(Path.Combine(servers.ContentFolder, "banners", "google", "Other.png"));
            var exceptions = Boot();
            RunUntil(() => _log.Contains("ShowBanner") && _served.Any(l => l.Contains("Other.png")));   // the promo's first request answers without its image
            GALMEZA.Banners.Banner later = null;
            GALMEZA.Banners.BannerController.Instance.GetRandomBanner(b => later = b);
            RunUntil(() => later != null);   // and so does a later one

            // Takes the fetch count once both banners have answered; across the loop that follows,
            // between 1 and 3 more requests for the missing image are expected, i.e. retries
            // spaced a few seconds apart.
            int fetches = _served.Count(l => l.Contains("Other.png"));
            for (int i = 0; i < 200; i++)   // 12 s
            {
                Do("frames 3");
                Thread.Sleep(10);
            }
            Assert.InRange(_served.Count(l => l.Contains("Other.png")) - fetches, 1, 3);
            Assert.DoesNotContain("LegacyBanners/MenuBanner", GameHost.State());   // skipped after 5 s
            Assert.Empty(exceptions);
        }
    }

    [Fact]
    public void TheGooglePlayAvailabilityCheckAsksTheApiThroughJavaAndLogsItsState()
    {
        Boot();
        Assert.True(GALMEZA.Services.GooglePlay.GooglePlayServiceUtils.IsServicesAvailable());   // the Java calls' default answer: SUCCESS
        Assert.Contains("PLAY_SERVICE_AVAILABLE_STATE::SUCCESS", _log);
        // The log line ends with the Java call, so this checks the availability query went through
        // Java with the current activity.
        Assert.Contains(_log, l => l.EndsWith("GoogleApiAvailability.getInstance().isGooglePlayServicesAvailable(com.unity3d.player.UnityPlayer.currentActivity)"));
    }

    [Fact]
    public void TheMenuHintTypesItsTextAndFadesOutAndTheGooglePlayTestPanelConnects()
    {
        var exceptions = Boot();
        // CompleteImmediate finishes the typing at once so the whole text is in the dump; a Hide
        // followed by 30 frames lets the fade finish.
        Assert.Contains("text: Tap to start", Do("frames 2", "click Hint.CompleteImmediate", "state"));
        Assert.DoesNotContain("text: Tap to start", Do("click Hint.Hide", "frames 30", "state"));
        Assert.DoesNotContain("text: Tap to start", Do("click Hint.Show", "frames 3", "click Hint.Hide true", "frames 60", "state"));   // the fade under way stops
        // The reverse case: a Show(true) 3 frames into a fade-out must leave the text on screen.
        Assert.Contains("text: Tap to start", Do("click Hint.Hide", "frames 3", "click Hint.Show true", "frames 60", "state"));

        // Loading the Google Play test scene connects and loads the accounts, both seen only in
        // the log.
        Do("click LevelLoader.LoadLevelUnstatic GooglePlayTest", "frames 30");
        Assert.Contains("Connected!", _log);
        Assert.Contains(_log, l => l.StartsWith("[AndroidMessage] Accounts Loaded"));
        Assert.Empty(exceptions);
    }
}
