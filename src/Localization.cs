/*
 * Looks up localized strings in SmartLocalization's LanguageManager by category and key, and
 * switches the game language. Category helpers such as GetItemName prefix a category and call
 * GetValueWithinCategory. That method falls back to LocalizationInitializer's cached en-GB values
 * and finally to the bare key, raising OnGetKeyEmpty or OnGetKeyFailed on the way. SetLocale
 * stores the chosen code in PlayerPrefs under "Language", retranslates the matching Text
 * components in allTexts, and then loads the new language.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Switching of languages and lookup of localized values
/// </summary>
[System.Serializable]
public class Localization : MonoBehaviour
{
	/// <summary>
	/// Raised with the language code, the full key and the active scene name when the key is absent
	/// from its category; LocalizationLogger records these.
	/// </summary>
	public static event OnFailedGetKeyDelegate OnGetKeyFailed;
	/// <summary>
	/// Raised with the same arguments when the key exists but its value in the loaded language is
	/// null or empty.
	/// </summary>
	public static event OnFailedGetKeyDelegate OnGetKeyEmpty;

	[SerializeField]
	private Font ru;
	[SerializeField]
	private Font en;
	public Text[] allTexts;
	public Transform transf;
	public bool getTexts;
	/// <summary>
	/// Languages written with hieroglyphs
	/// </summary>
	private static readonly List<string> _hieroglyphLanguages = new List<string> { "zh-CN", "ja-JP", "th-TH", "ko" };
	/// <summary>
	/// Dropdown whose option texts are language codes; SetCurrentImage matches them against the
	/// loaded culture, and SetLocale(Dropdown) reads the selected one.
	/// </summary>
	[SerializeField]
	private Dropdown dd;
	private const string DEFAULT_LANGUAGE_CODE = "en-GB";

	/// <summary>
	/// Returns the stored language, or en-GB when none is saved; CurrentLocale reads the same key
	/// without that default.
	/// </summary>
	public static string GetCultureCode()
	{
		return PlayerPrefs.GetString ("Language", DEFAULT_LANGUAGE_CODE);
	}

	void Awake()
	{
		SmartLocalization.LanguageManager.SetDontDestroyOnLoad ();
	}

	[ExecuteInEditMode]
	void Start()
	{
		// Loading en-GB first gives a defined language even when nothing is stored; a stored
		// choice then replaces it.
		if (SmartLocalization.LanguageManager.Instance.IsCultureSupported (DEFAULT_LANGUAGE_CODE)) {
			SmartLocalization.LanguageManager.Instance.ChangeLanguage (DEFAULT_LANGUAGE_CODE);
		}
		if (PlayerPrefs.HasKey ("Language")) {
			SetLocale (PlayerPrefs.GetString ("Language"));
		}
		SetCurrentImage ();
	}

	/// <summary>
	/// Select the dropdown option of the loaded language
	/// </summary>
	void SetCurrentImage()
	{
		if (dd != null) {
			for (int i = 0; i < dd.options.Count; i++) {
				if (string.Equals (dd.options [i].text, SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode)) {
					dd.captionImage.sprite = dd.options [i].image;
					dd.value = i;
				}
			}
		}
	}

	public static string GetTutorialLane(string engName)
	{
		return GetValueWithinCategory ("Tutorial.", engName);
	}

	public static string GetItemName(string engName)
	{
		return GetValueWithinCategory ("Item.", engName);
	}

	public static string GetTip(string engName)
	{
		if (engName.Equals ("Checking internet connection...")) {
			return string.Empty;
		}
		return GetValueWithinCategory ("Tips.", engName);
	}

	public static string GetTabName(string engName)
	{
		return GetValueWithinCategory ("Tab.", engName);
	}

	public static string GetFishingName(string engName)
	{
		return GetValueWithinCategory ("Fishing.", engName);
	}

	public static string GetDescriptionLane(string engName)
	{
		return GetValueWithinCategory ("Description.", engName);
	}

	/// <summary>
	/// Value for a key written as "Category.Key"
	/// </summary>
	public static string GetValueWithinCategory(string fullKey)
	{
		try {
			// Splits at the first dot: "Item.Wood" gives category "Item." and key "Wood". With no
			// dot the index is -1, so the category is empty and the key is the whole string.
			int dotIndex = fullKey.IndexOf ('.', 0);
			string key = fullKey.Substring (dotIndex + 1);
			string category = fullKey.Remove (dotIndex + 1);
			return GetValueWithinCategory (category, key);
		} catch {
			string value = SmartLocalization.LanguageManager.Instance.GetTextValue (fullKey);
			return string.IsNullOrEmpty (value) ? fullKey : value;
		}
	}

	/// <summary>
	/// Value for a key within category, falls back to the default language and then to the key itself
	/// </summary>
	public static string GetValueWithinCategory(string category, string key)
	{
		if (!SmartLocalization.LanguageManager.HasInstance) {
			return key;
		}
		string fullKey = category + key;
		List<string> keys = SmartLocalization.LanguageManager.Instance.GetKeysWithinCategory (category);
		for (int i = 0; i != keys.Count; i++) {
			if (keys [i] != fullKey) {
				continue;
			}
			string value = SmartLocalization.LanguageManager.Instance.GetTextValue (keys [i]);
			if (string.IsNullOrEmpty (value)) {
				string languageCode = SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
				if (OnGetKeyEmpty != null) {
					OnGetKeyEmpty (languageCode, fullKey, SceneManager.GetActiveScene ().name);
				}
				string defaultValue = string.Empty;
				// The default-language cache is consulted only when another language is loaded;
				// under en-GB an empty value falls straight back to the key.
				if (languageCode != DEFAULT_LANGUAGE_CODE) {
					LocalizationInitializer.GetValue (fullKey, out defaultValue);
				}
				value = string.IsNullOrEmpty (defaultValue) ? key : defaultValue;
			}
			return value;
		}
		if (OnGetKeyFailed != null) {
			OnGetKeyFailed (SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode, fullKey, SceneManager.GetActiveScene ().name);
		}
		return key;
	}

	public void SetLocale(Dropdown dropdown)
	{
		if (dropdown == null) {
			return;
		}
		string locale = dropdown.options [dropdown.value].text;
		SetLocale (locale);
		DevToDev.CustomEventParams param = new DevToDev.CustomEventParams ();
		param.AddParam ("selected language", locale);
		DevToDev.Analytics.CustomEvent ("Language switch", param);
	}

	public static string CurrentLocale {
		get {
			return PlayerPrefs.GetString ("Language");
		}
	}

	/// <summary>
	/// Change language and translate the known texts of the current scene
	/// </summary>
	public void SetLocale(string locale)
	{
		PlayerPrefs.SetString ("Language", locale);
		// Only keys of one category are retranslated: "Menu." when the MainMenu scene is loaded,
		// otherwise "Game.".
		string category = SceneManager.GetSceneByName ("MainMenu").isLoaded ? "Menu." : "Game.";
		// Only the exact code "ru" gets the ru font; every other locale gets en.
		Font font = locale == "ru" ? ru : en;
		string currentCode = SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
		if (locale != currentCode) {
			List<string> keys = SmartLocalization.LanguageManager.Instance.GetKeysWithinCategory (category);
			for (int i = 0; i != keys.Count; i++) {
				string key = keys [i];
				string currentValue = SmartLocalization.LanguageManager.Instance.GetTextValue (key);
				for (int j = 0; j != allTexts.Length; j++) {
					Text text = allTexts [j];
					// A Text matches only when it shows exactly this key's value in the old
					// language, so texts changed since then are left alone.
					if (text == null || text.text != currentValue) {
						continue;
					}
					// The manager switches to the new language just long enough to read the key,
					// then switches back, so the next key's value is still read in the old
					// language for matching.
					SmartLocalization.LanguageManager.Instance.ChangeLanguage (locale);
					string newValue = SmartLocalization.LanguageManager.Instance.GetTextValue (key);
					if (!string.IsNullOrEmpty (newValue)) {
						text.text = SmartLocalization.LanguageManager.Instance.GetTextValue (key);
					}
					text.font = font;
					SmartLocalization.LanguageManager.Instance.ChangeLanguage (currentCode);
				}
			}
		}
		// Applied last in every case, including an unchanged locale, so the manager ends in the
		// requested language.
		SmartLocalization.LanguageManager.Instance.ChangeLanguage (locale);
	}

	/// <summary>
	/// Compares the stored PlayerPrefs code, not the loaded culture, with zh-CN, ja-JP, th-TH and
	/// ko by exact string.
	/// </summary>
	public static bool IsHieroglyphLanguageActive()
	{
		return _hieroglyphLanguages.Contains (CurrentLocale);
	}
}
