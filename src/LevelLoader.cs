using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Advertise;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameItems;
using HelperSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Manager for levels and scenes
/// </summary>
public class LevelLoader : MonoBehaviour {

    const string PLACEMENT_ID = "exitFromGamescene";

    // Singeton to handle loading from any script
    public static LevelLoader Instance;

    static public string LevelToLoad;

    void Awake()
    {
        Instance = this;
    }

	/// <summary>
	/// Simple load of level
	/// </summary>
	/// <param name="name">Name of scene</param>
	public void LoadLevelAdditive(string name) { 
		//Load new scene
		SceneManager.LoadScene(name,LoadSceneMode.Additive);
	}

	public void SetLow(bool state){
		SettingsController.ForceLow = state;
	}

    /// <summary>
    /// Load level, isNewGame parameter - to handle "Save this game"-feature, works with SaveController
    /// </summary>
    /// <param name="name">Level to load</param>
    /// <param name="isNewGame">Have we startred new game, or loaded saved?</param>
    static public void LoadLevel(string name, bool isNewGame = false)
    {
        LevelToLoad = name;
        /////////GUI/////////
        //---LoadingScene--//
        SceneManager.LoadScene("loadingScene");
        if (name == "GameScene")
        {
            DevToDev.CustomEventParams param = new DevToDev.CustomEventParams();
            param.AddParam("language", SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            param.AddParam("hints", HelperController.Instance.IsHelperEnabled ? "1" : "0");
            param.AddParam("Loaded", isNewGame ? "New" : "Saved");
            DevToDev.Analytics.CustomEvent("Game Started", param);
        }
    }

    public void LoadLevelUnstatic(string levelName)
    {
        SunController.SetTimeScale(1, 0);
        MySingleton.isNewGame = false;
        LevelLoader.LoadLevel(levelName);
    }

    public void LoadLevelWithVerification(string name)
    {
        ErrorDialog.Instance.SetError("Are you sure, you want to quit the game?", delegate
        {
            MySingleton.isNewGame = false;
            SunController.SetTimeScale(1, 0);
            LevelLoader.LoadLevel(name);
            ErrorDialog.Instance.SetActive(false);
            AdvertiseService.Instance.ShowSkipableAds(PLACEMENT_ID);
        }, delegate
        {
            ErrorDialog.Instance.SetActive(false);
        });
    }

    public void ShowOfferBannerAfterLoad(bool state)
    {
    }

    public void NewGame(string levelName)
    {
        SaveController.GlobalSaveId = 0;
        MySingleton.isNewGame = true;
        LevelLoader.LoadLevel(levelName, true);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

}
