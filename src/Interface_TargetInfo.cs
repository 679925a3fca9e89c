/*
 * Shows the name and health of the last hit target, then hides the panel once the show time has
 * passed without a new hit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GameItems
{
    /// <summary>
    /// Shows the health of the object last hit for a few seconds.
    /// </summary>
    public class Interface_TargetInfo : MonoBehaviour
    {
        public static Interface_TargetInfo instance;

        [SerializeField] private GameObject _panel;
        [SerializeField] private Text _nameText;
        [SerializeField] private Image _healthBar;
        [SerializeField] private float _showTime = 3f;

        private IEnumerator _hide;

        private void Awake()
        {
            instance = this;
        }

        public void SetInto(float health, string targetName)
        {
            _nameText.text = targetName;
            _healthBar.fillAmount = health;
            _panel.SetActive(true);

            // Stopping the pending hide restarts the timer, so each hit gets the full show time.
            if (_hide != null)
                StopCoroutine(_hide);
            _hide = Hide();
            StartCoroutine(_hide);
        }

        private IEnumerator Hide()
        {
            // WaitForSeconds uses scaled time, so the panel stays up while the game is paused.
            yield return new WaitForSeconds(_showTime);
            _panel.SetActive(false);
            // Clearing the handle means a later call has nothing to stop.
            _hide = null;
        }
    }
}
