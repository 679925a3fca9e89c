/*
 * Waits for the JSON config from Verify and compares the stored agreed version with the config's
 * policy version. It then either reports the result at once or shows the view and reports
 * agreement when the player agrees. OnAgreement carries the result, and IsAgreementConfirmed keeps
 * it for later readers.
 */
using System;
using Core.PrivacyPolicy.UI;
using UnityEngine;

namespace Core.PrivacyPolicy
{
    /// <summary>
    /// Asks the player to agree to the privacy policy of the server config (once per policy version) and keeps the answer.
    /// Ads and cross-promo wait for the agreement.
    /// </summary>
    public class PrivacyPolicyController : MonoBehaviour
    {
        private const string AGREED_VERSION_KEY = "PrivacyPolicyAgreedVersion";

        public event Action<bool> OnAgreement;

        public bool IsAgreementConfirmed { get; private set; }

        private IPrivacyPolicyView _view;
        private PrivacyPolicyConfig _config;

        private void Awake()
        {
            // Until the config arrives, any stored version counts as agreed.
            IsAgreementConfirmed = PlayerPrefs.HasKey(AGREED_VERSION_KEY);
            _view = GetComponentInChildren<IPrivacyPolicyView>();
        }

        private void OnEnable()
        {
            Verify.OnJsonLoaded += OnJsonLoadedHandler;
        }

        private void OnDisable()
        {
            Verify.OnJsonLoaded -= OnJsonLoadedHandler;
        }

        private void Start()
        {
            // If the config loaded before this component subscribed, the event has already passed,
            // so the handler is run directly.
            if (Verify.Instance.JsonLoaded)
            {
                OnJsonLoadedHandler(true);
            }
        }

        private void OnJsonLoadedHandler(bool isLoaded)
        {
            // Unsubscribing here keeps a later OnJsonLoaded event from running the handler again.
            Verify.OnJsonLoaded -= OnJsonLoadedHandler;
            _config = isLoaded ? Verify.Instance.PrivacyPolicy : null;

            if (_config == null)
            {
                Debug.Log("[PrivacyPolicy] No policy config, agreement confirmed: " + IsAgreementConfirmed);
                SendAgreement(IsAgreementConfirmed);
                return;
            }

            // A missing key reads as -1, so any config version of 0 or more asks again. For
            // example, stored 2 against Version 3 shows the view.
            IsAgreementConfirmed = PlayerPrefs.GetInt(AGREED_VERSION_KEY, -1) >= _config.Version;
            if (IsAgreementConfirmed)
            {
                SendAgreement(true);
            }
            else if (_view == null)
            {
                // Here OnAgreement is not raised at all.
                Debug.LogWarning("[PrivacyPolicy] No view to show the agreement");
            }
            else
            {
                _view.OnAgree(Agree);
                _view.Show(_config.Agreement);
            }
        }

        /// <summary>
        /// The player agreed (the view's callback, or the agree button).
        /// </summary>
        public void Agree()
        {
            // Without a config the stored agreed version is 0.
            PlayerPrefs.SetInt(AGREED_VERSION_KEY, _config == null ? 0 : _config.Version);
            PlayerPrefs.Save();
            IsAgreementConfirmed = true;
            Debug.Log("[PrivacyPolicy] Agreement confirmed");
            SendAgreement(true);
        }

        private void SendAgreement(bool isConfirmed)
        {
            if (OnAgreement != null)
            {
                OnAgreement(isConfirmed);
            }
        }
    }
}
