/*
 * Loads the app's remote content at startup. When Verify reports its JSON result, it fetches a
 * JSON Config from the bundle server, falling back to a saved copy and then to one in streaming
 * assets. It then downloads each property file the config lists into persistent data, loads the
 * asset bundle manifest and starts loading the base bundles. One instance lives on an object kept
 * across scenes and is created on demand by additively loading its own scene. AssetBundleManager
 * download callbacks drive a progress indicator and pause time, and bundle scene loads wait for
 * the manifest, offering a retry dialog if its download failed.
 */
using AssetBundles;
using GALMEZA.Patterns;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static GALMEZA.Patterns.Base;
using Object = UnityEngine.Object;

public class ContentManager : MonoBehaviour
{
    /// <summary>
    /// Path segment placed after BUNDLES_DIR in every server URL, giving paths such as
    /// "/?file=bundles/2/...".
    /// </summary>
    public const string appVersion = "/2";
    /// <summary>
    /// Empty until SetSourceAssetBundleUrl runs, which Init does with the primary bundle server
    /// from Verify.
    /// </summary>
    public static string SERVER_IP = string.Empty;
    public const string FILE_KEY = "/?file=";
    public const string BUNDLES_DIR = "bundles";
    public const string UPDATE_KEY = "/?fileupdates=doit";
    public const string OS_KEY = "/Android";
    public const string IP_CUNFIG_URL = @"http://203.0.113.8/ipConfig";
    const string CONFIG_URL = "/Properties/ContentManagerConfig.txt";
    /// <summary>
    /// PlayerPrefs key for the config version that UpdateVersion last stored; Init compares it with
    /// the fetched config to decide whether to clear the bundle cache.
    /// </summary>
    const string currentVersionKey = "version";
    /// <summary>
    /// Manifest bundle name used when no config exists; InitializeManifest strips its first
    /// character before building the URL.
    /// </summary>
    private const string assetBundleManifestName = "/Android";
    private const string globalMapPath = "Properties/globalMap.xml";
    private const string craftDbPath = "Properties/_craft";
    private const string itemSourcesPath = "Properties/ItemSources";
    private const string shopPath = "Properties/shop.xml";
    private const string animalsPath = "Properties/animals.xml";
    private const string itemDataDbPath = "Properties/ItemDataDB";

    public const string CONFIG_SAVE_NAME = "_config";
    public const string globalMapSaveName = "_globalMap.xml";
    public const string craftDbSaveName = "_craft";
    public const string itemSourcesSaveName = "_ItemSources";
    public const string shopSaveName = "_shop.xml";
    public const string animalsSaveName = "_animals.xml";
    public const string itemDataDbSaveName = "_ItemDataDB";

    public const string IP_CONFIG_FILE_NAME = "ipConfig";
    private const string sceneName = "ContentManager";

    public ContentDownloadIndicator indicatior;

    private int currentVersion = 0;
    [SerializeField] private Config config;
    /// <summary>
    /// Set from Verify's result in Init, and set to false again by InitializeConfig when the remote
    /// config cannot be used.
    /// </summary>
    public static bool connected = true;
    public static bool isStarted = false;
    /// <summary>
    /// While true, downloads after initialization no longer force the indicator canvas on.
    /// </summary>
    public static bool backGroundMode = true;
    public static List<string> errorList = new List<string>();

    private string localConfigPath;
    public string localManifestPath;

    private static ContentManager instance;

    /// <summary>
    /// Stops the Instance getter from queuing a second additive load of the scene before the first
    /// finishes; _contentManagerLoaded clears it.
    /// </summary>
    static bool isLoading = false;
    /// <summary>
    /// Set only once Init reaches UpdateVersion with a config; until then every download callback
    /// shows the canvas.
    /// </summary>
    private bool Initilized;

    private bool _tryGetManifest = false;

    /// <summary>
    /// Manifest names whose last download failed; a non-empty list makes LoadSceneAnync ask the
    /// user to retry instead of waiting.
    /// </summary>
    private List<string> _downloadingErrors = new List<string>();


    private float _progress = 0;
    public static bool forceLow = false;

    /// <summary>
    /// Log throttle for DownloadAssetHandler; starting at 60 means the first call only increments
    /// it and the second call logs.
    /// </summary>
    private int debugCounter = 60;

    /// <summary>
    /// The manifest coroutine in progress, or null when none is running; InitializeManifest sets it
    /// to null on every exit so LoadSceneAnync can start a new attempt.
    /// </summary>
    public IEnumerator InitManifest;
    /// <summary>
    /// Registered just before the additive scene load and clears isLoading once the scene with this
    /// name has loaded.
    /// </summary>
    public static UnityEngine.Events.UnityAction<Scene, LoadSceneMode> _contentManagerLoaded = (sc, mode) =>
    {
        if (sc.name == sceneName)
        {
            Debug.LogWarning("[ContentManager] LoadScene !Finished!");
            isLoading = false;
        }
    };
    public static Action OnBundlesLoaded;

    public static ContentManager Instance
    {
        // Looks up an existing instance first; if none exists, it starts an additive load of the
        // ContentManager scene. The second lookup can still return null because the loaded scene's
        // objects are not yet available, so callers may get null during that frame.
        get
        {
            if (instance == null) { instance = FindObjectOfType<ContentManager>(); }

            if (instance == null)
            {
                if (!isLoading)
                {
                    Debug.LogWarning("[ContentManager] LoadScene");
                    isLoading = true;
                    SceneManager.sceneLoaded += _contentManagerLoaded;
                    SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
                }

                instance = FindObjectOfType<ContentManager>();
            }
            return instance;
        }
    }

    [ContextMenu("Create Test Config")]
    public void CreateConfig()
    {
        var baseEncoding = System.Text.Encoding.Default;

        Config testConfig = new Config();
        testConfig.configs = new Pair[]
        {
            new Pair(globalMapPath, globalMapSaveName),
        };
        byte[] bytes = baseEncoding.GetBytes(JsonUtility.ToJson(testConfig));
        string path = Application.persistentDataPath + "/ContentManagerConfigTEST.txt";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        Debug.Log(path);
        FileStream file = File.Create(path);
        file.Write(bytes, 0, bytes.Length);
        file.Dispose();
    }

    public float Progress
    {
        get
        {
            return _progress;
        }

        // Each assignment also updates the indicator, so the indicator field must be set before
        // Progress is used.
        set
        {
            _progress = value;
            indicatior.SetProgress(_progress);
        }
    }

    public int ConfigVersion
    {
        get
        {
            return config.version;
        }
    }

    /// <summary>
    /// Hooks download callbacks, builds the local config and manifest paths, and keeps this object
    /// across scene changes. It also loads MainMenu additively unless MainMenu is already loaded,
    /// so this scene can start on its own.
    /// </summary>
    void Awake()
    {
        AssetBundleManager.DownloadingAsset += DownloadAssetHandler;

        localConfigPath = Application.persistentDataPath + "/config";
        localManifestPath = Application.streamingAssetsPath + "/localManifest";

        DontDestroyOnLoad(gameObject);
        instance = this;
        if (PlayerPrefs.HasKey(currentVersionKey))
        {
            currentVersion = PlayerPrefs.GetInt(currentVersionKey);
        }
        if (!SceneManager.GetSceneByName("MainMenu").isLoaded)
        {
            SceneManager.LoadSceneAsync("MainMenu", LoadSceneMode.Additive);
        }
        indicatior.SetTitle(Localization.GetTip("Checking internet connection..."));


        indicatior.SetTitle("");
    }

    /// <summary>
    /// Called by AssetBundleManager for download activity; an empty name resumes time and hides the
    /// canvas, any other name pauses time and may show the canvas.
    /// </summary>
    private void DownloadAssetHandler(string name, UnityWebRequest download, int bundleSize)
    {
        if (name == String.Empty)
        {
            SunController.SetTimeScale(1, -1);
            indicatior.SetCanvas(false);
        }
        else
        {
            if (!Initilized || !backGroundMode)
            {
                // With the counter reset to 0, it takes 61 increments to reach 61, so a name is
                // logged about once every 62 calls.
                if (debugCounter > 60)
                {
                    debugCounter = 0;
                    Debug.Log("Content SetCanvas(true) Coz: " + name);
                }
                else
                {
                    debugCounter++;
                }

                indicatior.SetCanvas(true);
            }

            SunController.SetTimeScale(0, -1);
        }

        if (!Initilized)
        {
            indicatior.SetCanvas(true);
        }

        // A null request means no download is in progress, for example when a bundle comes from
        // the cache.
        bool isDownloading = download != null;
        if (isDownloading)
        {
            BufferingDownloadHandler handler = download.downloadHandler as BufferingDownloadHandler;
            if (handler != null && handler.FileSize > 0)
            {
                // Bytes received so far over the expected size, for example 512 of 2048 bytes
                // gives a progress of 0.25.
                Progress = (float)handler.TotalDownloadedBytes / bundleSize;
            }
        }
        // Play is allowed only once at least one bundle is loaded and nothing is being downloaded.
        indicatior.SetPlayable(AssetBundleManager.atleastOne && !isDownloading);
    }

    private void SetError(string error)
    {
        Debug.LogError(error);
    }


    protected void Start()
    {
    }

    private void OnEnable()
    {
        Verify.OnJsonLoaded += OnSuccessGetJsonHandler;
    }

    private void OnDisable()
    {
        Verify.OnJsonLoaded -= OnSuccessGetJsonHandler;
    }


    /// <summary>
    /// Subscribed in OnEnable, so Init starts each time Verify raises OnJsonLoaded.
    /// </summary>
    private void OnSuccessGetJsonHandler(bool isLoaded)
    {
        StartCoroutine(Init(isLoaded));
    }

    public void SetSourceAssetBundleUrl(string serverIp)
    {
        SERVER_IP = serverIp;
        // The path equals FILE_KEY + BUNDLES_DIR + appVersion + OS_KEY + "/", that is
        // "/?file=bundles/2/Android/" after the server address.
        AssetBundleManager.SetSourceAssetBundleURL(SERVER_IP + "/?file=bundles/2/Android/");
    }

    /// <summary>
    /// Sets up the config, the property files, the manifest and the base bundles, in that order;
    /// each step yields until done, so later steps see the results of earlier ones.
    /// </summary>
    IEnumerator Init(bool isJsonLoaded)
    {
        connected = isJsonLoaded;
        indicatior.SetTitle(Localization.GetTip("Checking internet connection..."));
        indicatior.SetMessage(string.Empty);
        if (isJsonLoaded)
        {
            var bundleServer = Verify.Instance.PrimaryBundleServer;
            SetSourceAssetBundleUrl(string.Format("http://{0}:{1}", bundleServer.IPAdress, bundleServer.Port));
            yield return this.InitializeConfig(ContentManager.SERVER_IP + FILE_KEY + BUNDLES_DIR + appVersion + CONFIG_URL);
        }
        // When connected is still true here, InitializeConfig loaded the remote config, so config
        // is not null. A version change clears every cached bundle so that new ones are
        // downloaded.
        if (connected && PlayerPrefs.GetInt(currentVersionKey) != config.version)
        {
            Caching.CleanCache();
        }

        if (connected)
        {
            Progress = 0;
            // Each entry's key is a server path and its value the local file name; with four
            // entries, progress rises by 0.25 per file.
            foreach (var configItem in config.configs)
            {
                yield return DownloadProjectProperties(SERVER_IP + FILE_KEY + BUNDLES_DIR + appVersion + configItem.key, Application.persistentDataPath + "/", configItem.value);
                Progress += 1f / config.configs.Length;
            }
        }
        else
        {


            Debug.Log("ShopBalance");
            // Offline, the balance data must come from elsewhere, so this waits each frame until
            // both balances have been set.
            while (BalanceManager.ShopBalance == null)
            {
                yield return null;
            }

            Debug.Log("SourceBalance");
            while (BalanceManager.SourceBalance == null)
            {
                yield return null;
            }

            Debug.Log(config + " connected: " + connected);
        }

        if (OnBundlesLoaded != null)
        {
            OnBundlesLoaded();
        }

        // Runs even without a config, but InitializeManifest then returns at once and leaves the
        // manifest unset for LoadSceneAnync to try again.
        InitManifest = InitializeManifest((config == null ? ContentManager.assetBundleManifestName : config.manifest));
        yield return InitManifest;
        while (!Caching.ready)
        {
            Debug.Log("!Caching.ready");
            yield return null;
        }

        if (config != null)
        {
            Initilized = true;
            indicatior.SetTitle("Updating");
            yield return UpdateVersion(config);
        }
        else
        {
            indicatior.SetTitle(connected ? "Version Valid" : "Unable to connect to the internet");
        }
    }

    /// <summary>
    /// Tries three config sources in turn: the server, the copy in persistent data, and "_config"
    /// in streaming assets. Only a successful download is saved locally.
    /// </summary>
    private IEnumerator InitializeConfig(string finalUrl)
    {

        config = null;
        var www = new WWW(finalUrl);

        Debug.Log(string.Concat("InitializeConfig started ", finalUrl));
        while (!www.isDone)
        {
            indicatior.SetProgress(www.progress);
            yield return null;
        }

        if (www.error != null)
        {
            Debug.Log("Download Config Failed :" + www.error);
            SetError(www.error);
        }
        else
        {
            indicatior.SetProgress(1f);
            try
            {
                // Parse errors are caught so that a bad response falls through to the local
                // fallbacks.
                config = JsonUtility.FromJson<Config>(www.text);
                if (config != null)
                {
                    SaveConfig(config, localConfigPath);
                }
            }
            catch
            {
                Debug.Log("WWW Text isEmpty " + www.text.Length);
            }
        }

        www.Dispose();

        // Any failure of the remote config, whether a network error or bad JSON, marks the session
        // as offline.
        if (config == null)
        {
            connected = false;
            Debug.Log("Download config failed. Try to get local config...");
            config = LoadLocalConfig(localConfigPath);
        }

        if (config == null)
        {
            Debug.Log("Get Presetted Config");

            yield return GetFileInStreamingAssets(Application.streamingAssetsPath + "/" + "_config", (data) =>
            {
                config = JsonUtility.FromJson<Config>(data);
            });

            if (config != null)
            {
                Debug.Log("InitializeConfig finished");
            }
            else { SetError("Fail to load config!"); Debug.LogError("Config loading failed!"); }
        }
        else
        {
            Debug.Log("InitializeConfig finished");
        }
    }

    private string GetFilePathFromCache(string name)
    {
        return Application.streamingAssetsPath + "/" + name;
    }

    private void SetSettingsLow()
    {
        SettingsController.Instance.SetSettings(4);
        SettingsController.Instance.SetCameraFar(100);
    }

    /// <summary>
    /// Starts each base bundle load without waiting for it to finish, then after one frame records
    /// the config version as current.
    /// </summary>
    protected IEnumerator UpdateVersion(Config config)
    {
        foreach (var baseBundle in config.baseBundles)
        {
            StartLoadBundle(baseBundle);
        }
        yield return null;
        PlayerPrefs.SetInt(currentVersionKey, ConfigVersion);
    }

    public void SaveConfig(Config config, string path)
    {
        Debug.Log("SaveConfig");
        string jsonConfig = JsonUtility.ToJson(config);
        // Each UTF-16 char is cast to its low byte, which matches the text only for single-byte
        // characters; LoadLocalConfig reads the bytes with Encoding.Default.
        SaveFile(jsonConfig.Select(c => (byte)c).ToArray(), path, SaveMode.Rewrite);
    }

    /// <summary>
    /// Returns null for a missing or empty file, which lets InitializeConfig try the
    /// streaming-assets copy.
    /// </summary>
    public Config LoadLocalConfig(string path)
    {
        byte[] forDecode = new byte[0];

        if (!File.Exists(path))
        {
            Debug.LogError("There is No Downloaded Config");
            return null;
        }
        else
        {
            forDecode = File.ReadAllBytes(path);
        }
        if (forDecode.Length == 0)
        {
            return null;
        }
        else
        {
            Debug.Log(Encoding.Default.GetString(forDecode));
            return JsonUtility.FromJson<Config>(Encoding.Default.GetString(forDecode));
        }
    }

    /// <summary>
    /// Downloads one property file and overwrites savePath + saveName. A network error or a save
    /// name that leaves savePath only logs the problem, so Init moves on to the next file.
    /// </summary>
    public IEnumerator DownloadProjectProperties(string finalUrl, string savePath, string saveName)
    {
        Debug.Log(string.Format("Download {0} started", finalUrl));
        WWW www = new WWW(finalUrl);
        while (!www.isDone)
        {
            yield return null;
        }
        if (www.error != null)
        {
            Debug.LogError("LoadingBundle  ERROR " + finalUrl + " " + www.error);
            www.Dispose();
        }
        else if (!IsPathInsideFolder(savePath, saveName))
        {
            Debug.LogError("LoadingBundle  ERROR " + finalUrl + " invalid save name " + saveName);
            www.Dispose();
        }
        else
        {
            SaveFile(www.bytes, savePath + saveName, SaveMode.Rewrite);
            www.Dispose();
            Debug.Log(string.Format("Download {0} finished", finalUrl));
        }
    }

    /// <summary>
    /// Both paths are fully resolved, and the file must lie strictly under the folder. With folder
    /// "/data/", the name "a.xml" passes; "../a.xml" resolves outside the folder and fails; an
    /// empty name resolves to the folder itself and fails. Invalid paths make GetFullPath throw,
    /// and the method then returns false.
    /// </summary>
    private static bool IsPathInsideFolder(string folder, string fileName)
    {
        try
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "./" : folder);
            string fullPath = Path.GetFullPath(folder + fileName);
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    [Obsolete]
    public void StartLoadBundle(string bundleName)
    {
        AssetBundleManager.LoadAssetBundle(bundleName, false);
    }

    /// <summary>
    /// Waits until a manifest is available, starting a load only if none is already running. If an
    /// earlier manifest download failed, it shows the retry dialog and ends without loading the
    /// scene.
    /// </summary>
    public IEnumerator LoadSceneAnync(string bundle, string sceneName, LoadSceneMode mode, UnityAction cancelAction = null)
    {
        while (AssetBundleManager.AssetBundleManifestObject == null)
        {
            if (_downloadingErrors.Count > 0)
            {
                yield return AskForRetryDownloadManifest(bundle, sceneName, mode, cancelAction);
                yield break;   // asked once: a retry loads the scene in a coroutine of its own
            }
            else
            {
                Debug.LogWarning("OK == AssetBundleManager.AssetBundleManifestObject " + (AssetBundleManager.AssetBundleManifestObject == null));

                if (InitManifest == null)
                {
                    Debug.LogWarning("Try to get manifest;");
                    InitManifest = InitializeManifest((config == null ? ContentManager.assetBundleManifestName : config.manifest));
                    yield return InitManifest;
                }
                else
                {
                    yield return null;
                }
            }
        }

        var startTime = Time.realtimeSinceStartup;


        Debug.LogWarning("LoadSceneAnync " + bundle + " " + sceneName);

        // Bundle names are looked up in lower case, so callers may pass any case.
        bundle = bundle.ToLower();

        AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(bundle, sceneName, mode == LoadSceneMode.Additive);
        if (request != null)
        {
            yield return StartCoroutine(request);
        }

        var finishTime = Time.realtimeSinceStartup - startTime;
        Debug.LogWarning("Finished loading scene " + sceneName + " in " + finishTime + " seconds");

    }

    /// <summary>
    /// Waits until the user answers. Retry clears the recorded errors and starts a fresh
    /// LoadSceneAnync; cancel runs the optional cancelAction.
    /// </summary>
    private IEnumerator AskForRetryDownloadManifest(string bundle, string sceneName, LoadSceneMode mode, UnityAction cancelAction)
    {
        bool answered = false;

        ErrorDialog.Instance.SetError("Cannot connect to destination host. Do you want to retry download?",
            () =>
            {
                ErrorDialog.Instance.SetActive(false);
                _tryGetManifest = false;
                _downloadingErrors.Clear();
                answered = true;
                StartCoroutine(LoadSceneAnync(bundle, sceneName, mode, cancelAction));
            },
            () =>
            {
                if (cancelAction != null)
                {
                    cancelAction.Invoke();
                }
                ErrorDialog.Instance.SetActive(false);
                answered = true;
            });

        while (!answered) yield return null;
    }

    /// <summary>
    /// Fetches the manifest bundle through Unity's version cache and hands its AssetBundleManifest
    /// to AssetBundleManager. Failures record the bundle name in _downloadingErrors, which
    /// LoadSceneAnync uses to offer a retry.
    /// </summary>
    private IEnumerator InitializeManifest(string manifestBunleName)
    {
        if (config == null)
        {
            Debug.LogError("Config not Inited; " + 45);
            InitManifest = null;
            yield break;
        }
        else
        {
            // The leading slash is dropped, so "/Android" is appended as "Android" to the base
            // URL.
            string finalUrl = AssetBundleManager.BaseDownloadingURL + manifestBunleName.Remove(0, 1);
            // The config version is the cache version, so a new version number downloads the
            // manifest again instead of reusing the cached copy.
            var www = WWW.LoadFromCacheOrDownload(finalUrl, config.version);
            Debug.Log(connected + config.version.ToString() + " InitializeManifest " + finalUrl);
            while (!www.isDone)
            {
                indicatior.SetProgress(www.progress);
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(" InitializeManifest Error " + www.error);


                // Added only once, so repeated failures do not grow the list.
                if (!_downloadingErrors.Contains(manifestBunleName))
                {
                    _downloadingErrors.Add(manifestBunleName);
                }

                SetError(www.error);
                www.Dispose();
                InitManifest = null;
                yield break;
            }
            var bundle = www.assetBundle;

            if (bundle == null)
            {
                Debug.LogError("RETURN " + finalUrl);
                InitManifest = null;
                yield break;
            }

            AssetBundleRequest request = bundle.LoadAssetAsync("assetbundlemanifest", typeof(AssetBundleManifest));
            while (!request.isDone)
            {
                yield return null;
            }
            if (!(request.asset is AssetBundleManifest))
            {
                Debug.LogError(finalUrl + ": Manifest not foung in " + bundle.name);
            }
            // When the asset is not a manifest this assigns null, and LoadSceneAnync keeps waiting
            // and retries the load.
            AssetBundleManager.AssetBundleManifestObject = request.asset as AssetBundleManifest;

            _downloadingErrors.Remove(manifestBunleName);
            InitManifest = null;
            www.Dispose();
        }
    }
}
