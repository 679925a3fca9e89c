/*
 * Caches every key's value in the default language, en-GB, in a static dictionary that
 * Localization uses as a fallback for empty values in other languages.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationInitializer : MonoBehaviour
{
    static readonly string DEFAULT_LANGUAGE = "en-GB";
    protected void Awake()
    {
        // Switching to en-GB before filling the cache makes the cached values en-GB ones whenever
        // that culture is supported.
        if (SmartLocalization.LanguageManager.Instance.IsCultureSupported( DEFAULT_LANGUAGE))
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage(DEFAULT_LANGUAGE);
        }

        InitDefaultLanguageValues();
    }

    private static Dictionary<string, string> _defaultValues = new Dictionary<string, string>();
    public static bool GetValue(string key, out string value)
    {
        if (_defaultValues.Count > 0)
        {
            return _defaultValues.TryGetValue(key, out value);
        }

        value = null;
        return false;
    }

    static void InitDefaultLanguageValues()
    {
        // Filled once per run; later Awake calls still switch the language but keep the first
        // cache.
        if (_defaultValues.Count > 0) { return; }

        if (SmartLocalization.LanguageManager.HasInstance)
        {
            var keys = SmartLocalization.LanguageManager.Instance.GetAllKeys();
            foreach (var key in keys)
            {
                _defaultValues.Add(key, SmartLocalization.LanguageManager.Instance.GetTextValue(key));
            }
        }
    }
}
