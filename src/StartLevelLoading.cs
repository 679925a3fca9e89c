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

	public IEnumerator LoadLevel(string indexLevel) {
		Debug.Log($"[Start Level Loading: {indexLevel}]");
		ContentManager.backGroundMode = indexLevel == "TutorialEvolve";
		if(indexLevel == "MainMenu" || indexLevel == "TutorialEvolve" || indexLevel == "GameScene")
        {
            while (BalanceManager.ShopBalance == null || BalanceManager.SourceBalance == null)
            {
                yield return null;   // the island's sources and shop read the balance as they start
            }

            var async = SceneManager.LoadSceneAsync(indexLevel, LoadSceneMode.Additive);
            
            while(!async.isDone)
            {
                loadBarFillImage.fillAmount = async.progress;
                yield return null;
            }

            SceneManager.SetActiveScene(SceneManager.GetSceneByName(indexLevel));
        }
        else {
			Scene scene = SceneManager.GetSceneByName (indexLevel);
			SceneManager.LoadScene (indexLevel);
			Debug.LogWarning (indexLevel + " isDone");
		}
        
        yield break;
    }

	void SetSettingsLow() {
		SettingsController.Instance.SetSettings(4);
		SettingsController.Instance.SetCameraFar(100);
	}	
}
