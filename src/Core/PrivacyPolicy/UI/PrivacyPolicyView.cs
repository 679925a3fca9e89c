/*
 * Shows the agreement text and opens the policy link from its button. On agree it hides itself and
 * calls the callback set through OnAgree, which is read only at click time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Core.PrivacyPolicy.UI
{
    /// <summary>
    /// The privacy policy panel: the agreement text, the button that opens the full policy and the agree button.
    /// </summary>
    public class PrivacyPolicyView : MonoBehaviour, IPrivacyPolicyView
    {
        [SerializeField] private Text _agreementText;
        [SerializeField] private Button _policyButton;
        [SerializeField] private Button _agreeButton;

        private Action _agreeCallback;
        private string _policyUrl;

        private void Awake()
        {
            // The URL is read at click time, so it is the one from the latest Show, and before any
            // Show it is null.
            _policyButton.onClick.AddListener(() => Application.OpenURL(_policyUrl));
            _agreeButton.onClick.AddListener(AgreeClick);
            SetVisible(false);
        }

        public void Show(AgreementConfig config)
        {
            _agreementText.text = config.Text;
            _policyUrl = config.PolicyUrl;
            SetVisible(true);
        }

        public void OnAgree(Action agreeCallback)
        {
            _agreeCallback = agreeCallback;
        }

        private void AgreeClick()
        {
            SetVisible(false);
            if (_agreeCallback != null)
            {
                _agreeCallback();
            }
        }

        private void SetVisible(bool visible)
        {
            // Only the three widgets are toggled, so this GameObject stays active and its Awake
            // listeners remain.
            _agreementText.gameObject.SetActive(visible);
            _policyButton.gameObject.SetActive(visible);
            _agreeButton.gameObject.SetActive(visible);
        }
    }
}
