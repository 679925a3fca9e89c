/*
 * Localizes one UI Text from a category and key on Start, on every enable, and whenever the
 * LanguageManager reports a language change. The lookup goes through
 * Localization.GetValueWithinCategory, and an optional per-language entry can swap the font. The
 * text is written through the overridable SetText, and _localizeEvent is then raised with the
 * label.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

namespace LocalizationHelpers{
	public class LocalizedText : MonoBehaviour
	{
		#region SUB_CLASS
		/// <summary>
		/// Some languages need to set special font, for normal chars defficiency
		/// </summary>
		[System.Serializable]
		internal class LocalizationData
		{
			[Header("main")]
			public string LanguageCode;
			[Header("optional")]
			public Font LocalizationFont;
		}
		#endregion

		#region PUBLIC_FIELDS

		[SerializeField]
		private LocalizeTextComponentEvent _localizeEvent;

		[SerializeField]
		[Tooltip("There can be special options for custom languages")]
		private LocalizationData[] _localizationData;

        [SerializeField]
        string _localizationKey;

        LocalizationData _currentData;
        #endregion

        #region PRIVATE_FIELDS
        [SerializeField]
        Text _label;

		[SerializeField]
		[Tooltip("don't override text if key == localization result")]
		private bool _dontOverrideIfKeyIsResult = false;

		[SerializeField]
		private string _localizationCategory = "Default.";

        [SerializeField]
        bool _ignoreEmptyValue = true;
        #endregion

        #region UNITY_METHODS
        [ContextMenu("Init")]
        void Init(){
			_label = GetComponent <Text> ();
            if (_label)
            {
                _localizationKey = _label.text;
            }
            _localizationCategory = "Default.";

        }

        void Start()
        {
            SetLocalization();
        }
        void OnEnable()
        {
            SetLocalization();
            // Subscribes on each enable and unsubscribes in OnDisable, so a disabled label ignores
            // language changes until it is enabled again.
            SmartLocalization.LanguageManager.Instance.OnChangeLanguage += OnLocalizationChangedHandler;
        }

        void OnDisable()
        {
            if (SmartLocalization.LanguageManager.HasInstance) {
                SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= OnLocalizationChangedHandler;
            }
        }
        #endregion

        void SetLocalization()
        {
            SetData();
			string text = Localization.GetValueWithinCategory(_localizationCategory,_localizationKey);
			// The lookup falls back to the key, so an empty result comes only from an empty key.
			if (_ignoreEmptyValue && string.IsNullOrEmpty (text))
            {
                return;
            }

            // The font is applied before the key check below, so a label whose text is kept still
            // gets the language's font.
            if (_currentData != null && _currentData.LocalizationFont != null)
            {
                _label.font = _currentData.LocalizationFont;
            }

            // A result equal to the key usually means no translation was found; this flag keeps
            // the label's existing text in that case.
            if (_dontOverrideIfKeyIsResult && text == _localizationKey)
            {
                return;
            }

            SetText(text);
            RaiseOnLocalize(_label);
        }

        protected virtual void SetText(string text)
        {
            _label.text = text;
        }

        void SetData()
        {
            if (_localizationData == null || _localizationData.Length == 0)
            {
                return;
            }

            var currentLangCode = SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
            // Picks the first entry whose code is contained in the loaded code, so "zh" matches
            // "zh-CN", and gives null when none matches. An empty or missing array leaves the
            // previous choice in place.
            _currentData = _localizationData.FirstOrDefault(data => currentLangCode.Contains(data.LanguageCode));
        }

        void OnLocalizationChangedHandler(SmartLocalization.LanguageManager manager)
        {
            SetLocalization();
        }

        void RaiseOnLocalize(Text label)
        {
            if (_localizeEvent != null)
            {
                _localizeEvent.Invoke(label);
            }
        }
    }
}
