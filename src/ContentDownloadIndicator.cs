/*
 * Other code drives the content download screen through these setters, and each setter writes to
 * one of the serialized UI references assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Patterns
{
    /// <summary>
    /// The content download screen: title, message, progress bar and the play button shown once the game can go on.
    /// </summary>
    public class ContentDownloadIndicator : MonoBehaviour
    {
        [SerializeField] private Canvas _canvas;
        [SerializeField] private Text _title;
        [SerializeField] private Text _message;
        [SerializeField] private Image _progressBar;
        [SerializeField] private Text _progressText;
        [SerializeField] private GameObject _playButton;

        /// <summary>
        /// Toggling the Canvas hides or shows the whole screen without deactivating its GameObject.
        /// </summary>
        public void SetCanvas(bool state)
        {
            _canvas.enabled = state;
        }

        public void SetTitle(string title)
        {
            _title.text = title;
        }

        public void SetMessage(string message)
        {
            _message.text = message;
        }

        public void SetProgress(float progress)
        {
            // Clamping keeps the fill and the percentage within range. For example, 0.456 fills
            // 45.6% of the bar and shows "46%", and 1.3 shows "100%".
            progress = Mathf.Clamp01(progress);
            _progressBar.fillAmount = progress;
            _progressText.text = Mathf.RoundToInt(progress * 100) + "%";
        }

        public void SetPlayable(bool playable)
        {
            _playButton.SetActive(playable);
        }
    }
}
