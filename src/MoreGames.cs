/*
 * Runs the main menu. Start clears the pending level name and hides the tutorial button. A static
 * showRate event lets other code show or hide the rate-us panel while the menu is enabled, and the
 * link buttons tell AdvertiseService to skip ads after rating before opening a store page.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Advertise;


/// <summary>
/// Main Menu view manager
/// </summary>
public class MoreGames : MonoBehaviour
{
	[SerializeField] private GameObject tutorialButton;
    private const string GP_URL = "https://play.google.com/store/apps/details?id=com.renreZa.sievolve";
    private const string GP_PREMIUM_URL = "https://play.google.com/store/apps/details?id=com.renreZa.siepro";

    public static event Action<bool> showRate;
	
	[SerializeField] private GameObject rateUsPanel;
 
    void Start()
    {
        LevelLoader.LevelToLoad = string.Empty;
	    tutorialButton.SetActive(false);
    }
    
    /// <summary>
    /// With no menu enabled there are no subscribers, and the call does nothing.
    /// </summary>
    public static void ShowRateUs(bool state)
    {
	    if (showRate != null)
	    {
		    showRate(state);
	    }
    }

    private void OnEnable()
    {
	    showRate += ShowRatePanel;
    }

    private void OnDisable()
    {
	    showRate -= ShowRatePanel;
    }

    private void ShowRatePanel(bool state)
    {
	    rateUsPanel.SetActive(state);
    }

	/// <summary>
	/// Stores 1 in PlayerPrefs under the given key, ShowRateUs by default.
	/// </summary>
	public void SetInt(string name = "ShowRateUs")
	{
		PlayerPrefs.SetInt(name, 1);
	}
	
	public void OpenGPURL()
    {
        SingletonMonoBehaviour<AdvertiseService>.Instance.SetIgnoreADAfterRateUs(true);
        Application.OpenURL(GP_URL);
    }
    
    public void OpenURL(string url)
    {
        SingletonMonoBehaviour<AdvertiseService>.Instance.SetIgnoreADAfterRateUs(true);
        Application.OpenURL(url);
    }
    
	public void ExitButton()
	{
		Application.Quit();
		
	}
}
