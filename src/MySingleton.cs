/*
 * Keeps one persistent MySingleton component and runs start-of-game checks when it wakes. Instance
 * looks in the scene first and creates a "Singleton" object only when none exists. Awake touches
 * the ads manager, handles the rate-us prompt and the first-launch flag in PlayerPrefs, and forces
 * low settings on small-memory devices. Each MainMenu load drops quality to level 1 and requests
 * an interstitial ad.
 */
using UnityEngine;
using UnityEngine.UI;
using Advertise;
using Debug = UnityEngine.Debug;

public class MySingleton : MonoBehaviour
{

    const string SHOW_ON_START_PLACEMENT_ID = "mainmenu";
    public static bool isCreative;


    public const int bundleVersion = 45;
    public const bool isPremium = false;
    public const bool isAmazon = false;
    public const bool isTest = false;
    public const bool isFly = false;
    public const string GAME_MODE = "production_ip";
    public const bool isForest = false;

    [SerializeField]
    public static bool isNewGame = false;

    public static bool isMultiplayerEnabled = false;
    public static bool isMultiplayer = false;
    private static MySingleton instance;
    public const string FIRST_LAUNCH_KEY = "FirstLaunch";

    

    public static MySingleton Instance
    {
        get
        {

            if (instance == null)
            {
                instance = FindObjectOfType<MySingleton>();
            }

            if (instance == null)
            {
                GameObject go = new GameObject("Singleton");
                instance = go.AddComponent<MySingleton>();
                Debug.Log("[Creating Singleton].");
            }

            // This runs on every access, not only on creation, so an instance found already placed
            // in the scene is also kept across scene loads.
            DontDestroyOnLoad(instance);

            return instance;

        }
    }



    void Awake()
    {
        MyAdsManager manager = MyAdsManager.Instance;
        Debug.Log("TTT:"+manager.name);

        // This check runs before the first-launch flag is written below. On the very first launch
        // FirstLaunch is still missing, so no prompt appears; from the next launch on, the prompt
        // shows until a ShowRateUs key exists.
        if (PlayerPrefs.HasKey(FIRST_LAUNCH_KEY) && !PlayerPrefs.HasKey("ShowRateUs"))
        {
            MoreGames.ShowRateUs(true);
        }
        
        if (!PlayerPrefs.HasKey(FIRST_LAUNCH_KEY))
        {
            Debug.LogWarning(FIRST_LAUNCH_KEY);
            PlayerPrefs.SetInt(FIRST_LAUNCH_KEY, 1);
            GoogleAnalyticsService.SendEvent("Default Category", FIRST_LAUNCH_KEY, FIRST_LAUNCH_KEY, 1);
        }

        // systemMemorySize is in megabytes, so a device reporting 768 takes this branch and one
        // reporting 1024 does not.
        if (SystemInfo.systemMemorySize < 850)
        {
            SettingsController.ForceLow = true;
            GoogleAnalyticsService.SendEvent("SettinsCore", "forceLow = true", "SystemInfo.systemMemorySize < 1000", 1);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if(Application.loadedLevelName == "MainMenu"){
            QualitySettings.SetQualityLevel(1);
            MyAdsManager.Instance.ShowAds(eMyAdsTypes.eInterstitial, "intervalmainmenu");
        }
    }
}
