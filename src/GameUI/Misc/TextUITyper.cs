/*
 * Types a string into a Text label one character at a time with a realtime delay, raising
 * OnStartTyping when typing begins and OnCompleteTyping when the full text is shown. TypeText
 * restarts typing and stops only the previous typing coroutine. CompleteImmediate jumps to the
 * full text and raises completion. Stop halts all coroutines without raising anything and leaves
 * the partial text on screen.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Misc
{
    public class TextUITyper : MonoBehaviour
    {
        public event Action OnCompleteTyping;
        public event Action OnStartTyping;

        [SerializeField]
        private Text _messageLabel;

        [SerializeField]
        private string _textToPrint;

        private float _printDelay = 1.0f;
        /// <summary>
        /// Holds the running typing coroutine, or null when none is running. It is cleared when
        /// typing ends so later stops do nothing.
        /// </summary>
        private IEnumerator typingCoroutine;

        public Text MessageLabel
        {
            get { return _messageLabel; }
        }

        public bool IsBestFitActive
        {
            get { return _messageLabel.resizeTextForBestFit; }
        }

        public void TypeText(string txt, float delay)
        {
            _textToPrint = txt;
            _printDelay = delay;
            if (typingCoroutine != null)
            {
                StopCoroutine(typingCoroutine);
            }
            typingCoroutine = TypeTextCoroutine();
            StartCoroutine(typingCoroutine);
        }

        public void SetBestFit(bool isActive)
        {
            _messageLabel.resizeTextForBestFit = isActive;
        }

        public void CompleteImmediate()
        {
            if (typingCoroutine != null)
            {
                StopCoroutine(typingCoroutine);
                typingCoroutine = null;
            }
            _messageLabel.text = _textToPrint;
            // Completion is raised even when no typing was running.
            RaiseOnComplete();
        }

        public void Stop()
        {
            StopAllCoroutines();
            typingCoroutine = null;
        }

        private IEnumerator TypeTextCoroutine()
        {
            // StartCoroutine runs the coroutine up to its first yield at once, so this start event
            // fires inside TypeText.
            RaiseOnStartTyping();
            // Length+1 steps show the empty string first and the full text last, so "abc" goes
            // through four states.
            for (int i = 0; i < _textToPrint.Length+1; i++)
            {
                _messageLabel.text = _textToPrint.Substring(0, i);
                yield return new WaitForSecondsRealtime(_printDelay);
            }
            RaiseOnComplete();
            typingCoroutine = null;
        }

        private void RaiseOnComplete()
        {
            if (OnCompleteTyping != null)
                OnCompleteTyping();
        }

        private void RaiseOnStartTyping()
        {
            if (OnStartTyping != null)
                OnStartTyping();
        }
    }
}
