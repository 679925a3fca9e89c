/*
 * Starts cross-promo banner loading once an external JSON-loaded flag is true. A banner is shown
 * only after the privacy agreement is confirmed and the banners have finished loading. Load, show
 * and close results from a single PromoDirector, built from values read off Verify.Instance, are
 * forwarded as static events. After load and after show, the child view's sprite and the director
 * URL are handed to a BannerControllerRuntime found in the scene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core.PrivacyPolicy;
using GALMEZA.CrossPromo.UI;

namespace GALMEZA.CrossPromo
{
    public class BannerController : MonoBehaviour
    {
        public static event Action<bool> OnBannerShow;
        public static event Action<bool> OnBannerLoad;
        public static event Action OnBannerClosed;

        public const bool TEST_MODE = false;

        private const string LOCAL_CONFIG_PATH = @"Configs\CrossPromo\TestBannerConfig";

        private PromoDirector _promoDirector;
        private PrivacyPolicyController _privacyPolicyController;

        private void Awake()
        {
            _privacyPolicyController = FindObjectOfType<PrivacyPolicyController>();
        }

        private void Init()
        {
            _promoDirector = new PromoDirector(TEST_MODE, Verify.Instance.CrossPromo.ConfigUrl,
                LOCAL_CONFIG_PATH, Verify.Instance.PrimaryCrossPromoServer, Verify.Instance.PrimaryBundleServer);
        }

        void OnEnable()
        {
            Verify.OnJsonLoaded += LoadAndShowBanner;
        }

        void Start()
        {
            LoadAndShowBanner(Verify.Instance.JsonLoaded);
        }

        void OnDisable()
        {
            Verify.OnJsonLoaded -= LoadAndShowBanner;
        }

        /// <summary>
        /// This runs from Start and from the Verify.OnJsonLoaded event. The non-null director check
        /// lets it set things up only once, so an event that arrives after a successful start does
        /// nothing.
        /// </summary>
        private void LoadAndShowBanner(bool isJsonLoaded)
        {
            if (!isJsonLoaded || _promoDirector != null)
            {
                return;
            }
            Init();
            _promoDirector.SubscribeOnLoad(OnLoadHandler);
            _promoDirector.SubscribeOnShow(OnShowHandler);
            _promoDirector.SubscribeOnClose(OnCloseHandler);
            _promoDirector.LoadPromo();
            if (_privacyPolicyController.IsAgreementConfirmed)
            {
                StartCoroutine(WaitForShow());
            }
            else
            {
                // Showing waits for the agreement event. The handler unsubscribes itself and
                // starts waiting for banners whatever the agreement result is.
                _privacyPolicyController.OnAgreement += PrivacyPolicyAgreementHandler;
            }
        }

        private void PrivacyPolicyAgreementHandler(bool isSuccess)
        {
            _privacyPolicyController.OnAgreement -= PrivacyPolicyAgreementHandler;
            StartCoroutine(WaitForShow());
        }

        private IEnumerator WaitForShow()
        {
            // This polls once per frame. If the banners never load, the coroutine keeps running
            // until this GameObject is deactivated or destroyed.
            while(!_promoDirector.BannersLoaded)
            {
                yield return null;
            }

            _promoDirector.ShowBanner();

            yield break;
        }

        private void OnShowHandler(bool isSuccess)
        {
            if (OnBannerShow != null)
            {
                OnBannerShow(isSuccess);
            }
            Sprite sprite = GetComponentInChildren<BannerView>().GetBannerImage().sprite;
            FindObjectOfType<BannerControllerRuntime>().Init(sprite, _promoDirector.URL);
        }

        private void OnLoadHandler(bool isLoad)
        {
            if (OnBannerLoad != null)
            {
                OnBannerLoad(isLoad);
            }
            // Load and show both push the current view sprite and URL to the runtime controller,
            // so it is initialized twice when a banner is shown.
            Sprite sprite = GetComponentInChildren<BannerView>().GetBannerImage().sprite;
            FindObjectOfType<BannerControllerRuntime>().Init(sprite, _promoDirector.URL);
        }

        private void OnCloseHandler()
        {
            if (OnBannerClosed != null)
            {
                OnBannerClosed();
            }
        }
    }
}
