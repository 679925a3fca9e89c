/*
 * Loads the daily-bonus scene additively whenever the show flag is set. It checks once on enable
 * and again on each change of the flag.
 */
namespace GALMEZA.Services.DailyBonus
{
    using UnityEngine;
	using UnityEngine.SceneManagement;

	public class DailyBonusSceneController : MonoBehaviour
	{
		private const string SCENE_NAME = "Daily Bonus";


		private void OnEnable()
		{
			DailyBonusData.OnShowStateChanged += CheckDailyBonusState;
			CheckDailyBonusState();
		}

		private void OnDisable()
		{
			DailyBonusData.OnShowStateChanged -= CheckDailyBonusState;
		}

		private void CheckDailyBonusState()
		{
			if (!DailyBonusData.IsNeedToShow)
			{
				return;
			}

			// Skipping a scene that is already loaded keeps repeated flag events from stacking
			// copies.
			if(!SceneManager.GetSceneByName(SCENE_NAME).isLoaded)
			{
				SceneManager.LoadScene(SCENE_NAME, LoadSceneMode.Additive);
			}
		}
	}
}
