/*
 * Displays one helper message. SetData resolves the localized text, falling back to the raw key
 * when the lookup is empty, and restarts a typewriter coroutine. The coroutine reveals the text
 * one character at a time at the message's typing speed and raises OnCompletePrint once the full
 * text is shown. The close button hides the whole helper through the controller.
 */
using System;
using System.Collections;
using HelperSystem;
using HelperSystem.Data;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Helper
{
    public class HelperUIView : MonoBehaviour
    {
        [SerializeField]
        private GameObject _helperStateBlock;

        [SerializeField]
        private Text _messageLabel;

        public event Action OnCompletePrint;

        private string _textToPrint;

        private float _printDelay;

        public void SetData(HelperMessageData data)
        {
            UpdateBestFit();
            _textToPrint = SmartLocalization.LanguageManager.Instance.GetTextValue(data.LocalizationKey);
            if (string.IsNullOrEmpty(_textToPrint))
            {
                _textToPrint = data.LocalizationKey;
            }
            
            _printDelay = data.TypingSpeed;
            PrintText();
        }

        public void SetHelperBlock(bool isActive)
        {
            _helperStateBlock.SetActive(isActive);
        }

        private void PrintText()
        {
            // Cancels any earlier typing so that a replaced message never raises OnCompletePrint.
            StopAllCoroutines();
            StartCoroutine(Typing());
        }

        private IEnumerator Typing()
        {
            // Runs Length+1 steps so both the empty and the full string are shown: "Hi" goes "",
            // "H", "Hi".
            for (int i = 0; i < _textToPrint.Length+1; i++)
            {
                _messageLabel.text = _textToPrint.Substring(0, i);
                // The realtime wait keeps typing going while the time scale is zero.
                yield return new WaitForSecondsRealtime(_printDelay);
            }
            if (OnCompletePrint != null)
                OnCompletePrint.Invoke();
        }

        public void UpdateBestFit()
        {
            _messageLabel.resizeTextForBestFit = !Localization.IsHieroglyphLanguageActive();
        }
        
        public void Btn_close()
        {
            SingletonMonoBehaviour<HelperController>.Instance.UIController.HideMessage();
        }
    }
}
