/*
 * Applies the saved sound setting to the main menu's audio source at start, as full volume or
 * silence.
 */
using UnityEngine;
using SmartLocalization;

public class MainMenuSoundSettings : MonoBehaviour
{
    private static MainMenuSoundSettings instance;

    /// <summary>
    /// Found in the scene on first access and cached afterwards.
    /// </summary>
    public static MainMenuSoundSettings Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<MainMenuSoundSettings>();
            }
            return instance;
        }
    }

    [SerializeField]
    private AudioSource audioSource;

    void Start()
    {
        SetupSettings();
    }

    public void SetupSettings()
    {
        // Any failure while reading settings is swallowed, leaving the audio source's volume as it
        // was.
        try
        {
            Debug.Log("SetupSettings");
            SettingsSerializable settings = SaveLoadSetting.GetSettings();
            MainMenuSoundSettings.Instance.SetSound(settings.Sound);
        }
        catch
        {}
    }
    public void SetSound(bool enable)
    {
        audioSource.volume = enable ? 1 : 0;
    }
}
