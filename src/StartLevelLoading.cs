using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartLevelLoading : MonoBehaviour
{
    public Image loadBarFillImage;
    [SerializeField]
    bool loadAtStart = true;

    private void Start() {
        #if UNITY_ANDROID
        Application.targetFrameRate = 40;
        #endif

		if(SettingsController.ForceLow) {
			Shader.globalMaximumLOD = 100;
			QualitySettings.SetQualityLevel(4);
		}

		System.GC.Collect();
		Debug.LogWarning(LevelLoader.LevelToLoad);
		if(loadAtStart) Load(LevelLoader.LevelToLoad);
	}

	public void Load( string value ) { 
		StartCoroutine( LoadLevel(value) );
	}

	public IEnumerator LoadLevel(string levelName) {
		Debug.Log($"[Start Level Loading: {levelName}]");
		ContentManager.backGroundMode = levelName == "TutorialEvolve";
		if(levelName == "MainMenu" || levelName == "TutorialEvolve" || levelName == "GameScene")
        {
            while (BalanceManager.ShopBalance == null || BalanceManager.SourceBalance == null)
            {
                yield return null;   // the island's sources and shop read the balance as they start
            }

            var async = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
            
            while(!async.isDone)
            {
                loadBarFillImage.fillAmount = async.progress;
                yield return null;
            }

            SceneManager.SetActiveScene(SceneManager.GetSceneByName(levelName));
        }
        else {
			SceneManager.LoadScene (levelName);
			Debug.LogWarning (levelName + " isDone");
		}
        
        yield break;
    }

	void SetSettingsLow() {
		SettingsController.Instance.SetSettings(4);
		SettingsController.Instance.SetCameraFar(100);
	}	
}
