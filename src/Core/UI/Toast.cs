/*
 * Shows a message on a panel for a set time, then clears it. A new Show replaces any running
 * timer, so only the latest message's countdown can hide the panel.
 */
namespace Core.UI
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class Toast : MonoBehaviour
    {
        [SerializeField] private Text _text;
        [SerializeField] private GameObject _toastPanel;

        private IEnumerator _holdMessage;

        public void Show(string message, float time)
        {
            // Stopping the earlier coroutine keeps its pending Hide from cutting the new message
            // short.
            if (_holdMessage != null)
                StopCoroutine(_holdMessage);
            _holdMessage = HoldMessage(time, message);
            StartCoroutine(_holdMessage);
        }

        public void Hide()
        {
            if (_holdMessage != null)
                StopCoroutine(_holdMessage);
            _holdMessage = null;
            SetActivePanel(false);
            SetText(string.Empty);
        }

        private IEnumerator HoldMessage(float time, string message)
        {
            SetActivePanel(true);
            SetText(message);
            // Counts unscaled time, so the message still expires while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(time);
            Hide();
        }

        private void SetActivePanel(bool isActive)
        {
            _toastPanel.SetActive(isActive);
        }

        private void SetText(string message)
        {
            _text.text = message;
        }
    }
}
