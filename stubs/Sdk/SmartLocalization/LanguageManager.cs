// Stand-in for Smart Localization's LanguageManager: languages and key->text tables read from Resources text files.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public SmartCultureInfo(string languageCode) { this.languageCode = languageCode; }
    }

    public class LanguageManager : MonoBehaviour
    {
        // Data: Resources/SmartLocalization/Cultures.txt lists the language codes, one per line, the first being the one loaded
        // at start; Resources/SmartLocalization/Language.<code>.txt holds that language's texts as one JSON object {"key": "text", ...}.
        const string Folder = "SmartLocalization/";
        static LanguageManager instance;
        static bool keepOnLoad;

        readonly List<string> cultures = new List<string>();
        readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();
        Dictionary<string, string> texts = new Dictionary<string, string>();
        bool initialized;

        public event Action<LanguageManager> OnChangeLanguage;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public static bool HasInstance { get { return instance != null; } }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<LanguageManager>() ?? new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    instance.Init();
                }
                return instance;
            }
        }

        public static void SetDontDestroyOnLoad()
        {
            keepOnLoad = true;
            if (instance != null) DontDestroyOnLoad(instance.gameObject);
        }

        void Awake()
        {
            if (instance == null) instance = this;
            Init();
        }

        void OnDestroy() { if (instance == this) instance = null; }

        void Init()
        {
            if (initialized) return;
            initialized = true;
            if (keepOnLoad) DontDestroyOnLoad(gameObject);
            TextAsset list = Resources.Load<TextAsset>(Folder + "Cultures");
            if (list == null) { Debug.LogError("LanguageManager: no " + Folder + "Cultures in Resources"); return; }
            cultures.AddRange(list.text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
            if (cultures.Count > 0) ChangeLanguage(cultures[0]);
        }

        public bool IsCultureSupported(string languageCode) { return cultures.Contains(languageCode); }

        public void ChangeLanguage(string languageCode)
        {
            if (!IsCultureSupported(languageCode)) { Debug.LogError("LanguageManager: language not supported: " + languageCode); return; }
            Dictionary<string, string> table;
            if (!tables.TryGetValue(languageCode, out table))
            {
                TextAsset file = Resources.Load<TextAsset>(Folder + "Language." + languageCode);
                if (file == null) { Debug.LogError("LanguageManager: no " + Folder + "Language." + languageCode + " in Resources"); return; }
                tables[languageCode] = table = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text) ?? new Dictionary<string, string>();
            }
            texts = table;
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
            if (OnChangeLanguage != null) OnChangeLanguage(this);
        }

        // The text of the key in the loaded language, or null when the language has no such key.
        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : null;
        }

        public List<string> GetAllKeys() { return texts.Keys.ToList(); }

        public List<string> GetKeysWithinCategory(string category)
        {
            return texts.Keys.Where(k => k.StartsWith(category, StringComparison.Ordinal)).ToList();
        }
    }
}
