/*
 * Singleton that initializes Unity Ads and shows skippable ads on the "mainmenu" placement when
 * the cross-promo banner fails to load, fails to show or is closed. It also shows them on the
 * "pause" placement after the app returns from a long enough pause. Skippable ads are blocked
 * until the privacy agreement is confirmed, and whenever the "disable_ads" product is owned.
 * Rewarded videos go through MyAdsManager instead: ShowRewardedVideo stores one callback, and
 * OnAdsResult translates the success flag into a ShowResult. Each reward callback then applies its
 * reward and raises OnRewardRecieved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Core.PrivacyPolicy;
using DevToDev;
using GameItems;
using GALMEZA.CrossPromo;
using GALMEZA.Patterns;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;


namespace Advertise
{
    public class AdvertiseService : SingletonMonoBehaviour<AdvertiseService>
    {
        private const bool TEST_MODE = false;
        public const bool SHOW_ON_START = true;

        private const string GAME_ID = "YOUR_ANDROID_GAME_ID"; //android
        private const string GAME_ID_PRO = "YOUR_ANDROID_GAME_ID";
        private const string GAME_ID_IOS = "YOUR_IOS_GAME_ID"; //ios
        private const string DISABLE_ADS_PRODUCT_KEY = "disable_ads";
        private const string PAUSE_PLACEMENT_ID = "pause";
        private const string SHOW_ON_START_PLACEMENT_ID = "mainmenu";
        private readonly List<RewardType> _proExceptions = new List<RewardType>();

        private const int AD_REWARD = 5;
        
        public event Action<RewardType> OnRewardRecieved;

        /// <summary>
        /// Set from outside to suppress the next resume ad; on resume only the rate-us flag is
        /// cleared, so the pause flag stays set until SetIgnoreADAfterPause(false) is called.
        /// </summary>
        private bool _ignoreADAfterPause;
        private bool _ignoreADAfterRateUs;

        /// <summary>
        /// Written when the app pauses and compared on resume to measure how long it was in the
        /// background.
        /// </summary>
        private DateTime _pauseTime;

        /// <summary>
        /// Last load result reported by BannerController; OnBannerShowHandler only falls back to a
        /// skippable ad if the banner had loaded but then failed to show.
        /// </summary>
        private bool _isPromoLoaded;
        private PrivacyPolicyController _privacyPolicyController;

        /// <summary>
        /// Holds at most one pending rewarded callback; a new ShowRewardedVideo call overwrites any
        /// earlier one that has not yet had a result.
        /// </summary>
        public Action<ShowResult> videoCallback;

        protected override void OnAwake() {
            base.OnAwake();
            // ShowSkipableAds reads this controller without a null check, so a
            // PrivacyPolicyController must exist in the scene when this object wakes.
            _privacyPolicyController = FindObjectOfType<PrivacyPolicyController>();
        }

        private void Start() {
            if (Advertisement.isSupported) {
                Debug.LogFormat("Advertisement initialized to: {0}. Test mode is {1}", GAME_ID, TEST_MODE);
                    // GAME_ID is used on every platform, and test mode follows TEST_MODE.
                    Advertisement.Initialize(GAME_ID, TEST_MODE);
                
                Debug.LogFormat("Advertisement initialized {0} for {1}", Advertisement.isInitialized,
                    Advertisement.gameId);
            }
        }

        /// <summary>
        /// Returns silently unless privacy consent is confirmed, ads have not been bought off, and
        /// Unity Ads reports the placement ready; no result callback is attached here.
        /// </summary>
        public void ShowSkipableAds(string placementID) {
            if (!_privacyPolicyController.IsAgreementConfirmed)
                return;

            Debug.Log("ShowSkipableAds for : " + placementID);

            if (UM_InAppPurchaseManager.Client.IsProductPurchased(DISABLE_ADS_PRODUCT_KEY))
            {
                Debug.Log("No ads because purchased: disable_ads");
                return;
            }

            Debug.Log("Advertisement is ready for " + placementID + " " + Advertisement.IsReady(placementID));

            if (Advertisement.IsReady(placementID))
            {
                Advertisement.Show(placementID); ;
            }
        }

        private void OnEnable() {
            // Subscriptions are added here and removed in OnDisable so a disabled service receives
            // no banner events.
            BannerController.OnBannerLoad += OnBannerLoadHandler;
            BannerController.OnBannerShow += OnBannerShowHandler;
            BannerController.OnBannerClosed += OnBannerClosedHandler;
        }

        private void OnDisable() {
            BannerController.OnBannerLoad -= OnBannerLoadHandler;
            BannerController.OnBannerShow -= OnBannerShowHandler;
            BannerController.OnBannerClosed -= OnBannerClosedHandler;
        }

        private void OnBannerClosedHandler() {
            if (SHOW_ON_START) ShowSkipableAds(SHOW_ON_START_PLACEMENT_ID);
        }

        private void OnBannerShowHandler(bool isSuccess) {
            if (_isPromoLoaded && !isSuccess) {
                if (SHOW_ON_START) ShowSkipableAds(SHOW_ON_START_PLACEMENT_ID);
            }
        }

        /// <summary>
        /// Records the load state first so a later show event can tell a failed show of a loaded
        /// banner from a banner that never loaded.
        /// </summary>
        private void OnBannerLoadHandler(bool isLoaded) {
            _isPromoLoaded = isLoaded;
            if (!isLoaded) {
                if (SHOW_ON_START) ShowSkipableAds(SHOW_ON_START_PLACEMENT_ID);
            }
        }

        /// <summary>
        /// Returns a new random threshold between 5 and 15 seconds on each call, so the required
        /// pause length changes on every resume.
        /// </summary>
        private float GetRandomPauseTime() {
            float min = 5;
            float max = 15;

            return UnityEngine.Random.Range(min, max);
        }

        public void SetIgnoreADAfterRateUs(bool state) {
            _ignoreADAfterRateUs = state;
        }

        public void SetIgnoreADAfterPause(bool state) {
            _ignoreADAfterPause = state;
        }

        private void OnApplicationPause(bool isPaused) {
            if (isPaused) {
                _pauseTime = DateTime.Now;
                return;
            }

            if (_ignoreADAfterPause || _ignoreADAfterRateUs) {
                SetIgnoreADAfterRateUs(false);
                return;
            }

            // Example: the app is paused for 10 seconds and the threshold rolls 12.3, so no ad is
            // shown; a roll of 8.1 shows the "pause" ad.
            if ((DateTime.Now - _pauseTime).TotalSeconds >= GetRandomPauseTime())
                ShowSkipableAds(PAUSE_PLACEMENT_ID);
        }

        #region RewardedAd

        public void ShowRewardedVideo(RewardType type, string placementID) {
            var callback = GetCallback(type);
            ShowRewardedVideo(type, placementID, callback);
        }

        /// <summary>
        /// The ad-manager place id is chosen from the reward type: ADD_GOLD uses "videofreecoin",
        /// HEAL_UP uses "videohealth" and every other type uses "RESERVED". OnAdsResult is
        /// registered before ShowAds so the result reaches the stored callback.
        /// </summary>
        public void ShowRewardedVideo(RewardType type, string placementID, Action<ShowResult> callBack) {
            videoCallback = callBack;
            MyAdsManager.Instance.SetCallback(OnAdsResult);

            string placeId = "RESERVED";
            if (type == RewardType.ADD_GOLD) {
                placeId = "videofreecoin";
            } else if (type == RewardType.HEAL_UP) {
                placeId = "videohealth";
            }
            MyAdsManager.Instance.ShowAds(eMyAdsTypes.RewardedVideo, placeId);
        }

        /// <summary>
        /// Unknown reward types get null, so OnAdsResult later finds no callback and grants
        /// nothing.
        /// </summary>
        public Action<ShowResult> GetCallback(RewardType typeID) {
            switch (typeID) {
                case RewardType.NONE:
                    return NoneCallback;

                case RewardType.ADD_GOLD:
                    return AddGoldCallback;

                case RewardType.HEAL_UP:
                    return HealUpCallback;

                case RewardType.SKIP_CRAFT:
                    return SkipCraftCallback;

                case RewardType.ADD_RESOURCES:
                    return AddResCallback;

                case RewardType.PLAYER_RESPAWN:
                    return RespCallback;

                case RewardType.PET_FOX:
                    return PetFoxCallback;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Each callback below acts only on ShowResult.Finished, applies its reward, then raises
        /// OnRewardRecieved with its own type.
        /// </summary>
        void NoneCallback(ShowResult result) {
            if (result != ShowResult.Finished) {
                return;
            }

            Debug.Log("Null Reward");
        }

        void AddGoldCallback(ShowResult result) {
            if (result == ShowResult.Finished) {
                Debug.Log("AddGold");
                // The gold amount is fixed at 100 here.
                Wallet.Instance.AddGold(100);
                RaiseOnRewardRecieved(RewardType.ADD_GOLD);
            }
        }

        void HealUpCallback(ShowResult result) {
            if (result != ShowResult.Finished) {
                return;
            }

            Debug.Log("HEAL_UP");
            PlayerStats.instance.HealUp();
            RaiseOnRewardRecieved(RewardType.HEAL_UP);
        }

        void SkipCraftCallback(ShowResult result) {
            if (result != ShowResult.Finished) {
                return;
            }

            Debug.Log("SKIP_CRAFT");
            CraftManager.instance.Skip();
            DevToDev.Analytics.CustomEvent("Instant craft for ads");

            // After an instant craft or resource grant, the simple banner is shown again.
            SimpleBanner.Instance.Show();
            RaiseOnRewardRecieved(RewardType.SKIP_CRAFT);
        }

        void AddResCallback(ShowResult result) {
            if (result != ShowResult.Finished) {
                return;
            }

            Debug.Log("ADD_RESOURCES");
            CraftManager.instance.AddNessesaryItems();

            SimpleBanner.Instance.Show();
            RaiseOnRewardRecieved(RewardType.ADD_RESOURCES);
        }

        void RespCallback(ShowResult result) {
            if (result != ShowResult.Finished) {
                return;
            }

            Debug.Log("PLAYER_RESPAWN");
            // Stats and position are reset before GameOver(false) is reported to the save
            // controller.
            PlayerStats.instance.SetDefaultStats();
            PlayerStats.instance.SetDefaultPosition();
            SaveController.instance.GameOver(false);
            RaiseOnRewardRecieved(RewardType.PLAYER_RESPAWN);
        }

        void PetFoxCallback(ShowResult result) {
            if (result != ShowResult.Finished) {
                return;
            }

            Debug.Log("Pet delegate not exist");
            RaiseOnRewardRecieved(RewardType.PET_FOX);
        }

        void RaiseOnRewardRecieved(RewardType type) {
            // Null check avoids invoking the event when no listener is subscribed.
            if (OnRewardRecieved != null) {
                OnRewardRecieved(type);
            }
        }

        /// <summary>
        /// Non-rewarded results are ignored; true maps to Finished and false to Failed. The
        /// callback is cleared after it runs, so one video grants at most one reward.
        /// </summary>
        public void OnAdsResult(eMyAdsTypes adsType, bool ret)
        {
            if (adsType != eMyAdsTypes.RewardedVideo)
                return;

            if (videoCallback != null)
            {
                videoCallback(ret ? ShowResult.Finished : ShowResult.Failed);
                videoCallback = null;
            }
        }

        #endregion
    }
}
