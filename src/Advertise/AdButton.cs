/*
 * Unity UI component whose public methods, hooked to a button, ask AdvertiseService to show a
 * rewarded or skippable ad under the serialized placement id. When _checkRewardAvailability is
 * set, Start also polls CheckState every 2 seconds, with no initial delay, to keep the button
 * interactable only while a rewarded video is available.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advertise
{
    public class AdButton : MonoBehaviour
    {
        [SerializeField] private bool _checkRewardAvailability;
        [SerializeField] private Button _button;

        [SerializeField] private string _placementID = string.Empty;

        private const float CHECK_STATE_DELAY = 0;
        private const float CHECK_STATE_REPEAT_RATE = 2;

        private void Start() {
            if (_checkRewardAvailability)
                InvokeRepeating("CheckState", CHECK_STATE_DELAY, CHECK_STATE_REPEAT_RATE);
        }

        private void CheckState() {
            // Availability is queried with the fixed "RESERVED" id, not with _placementID.
            _button.interactable = MyAdsManager.Instance.IsAdsAvailable(eMyAdsTypes.RewardedVideo, "RESERVED");
        }

        public void ShowRewarded(int rewardID) {
            // The int from the UI event is cast straight to RewardType, so it must match an enum
            // value; any other value gets a null callback from GetCallback.
            var reward = (RewardType) rewardID;
            AdvertiseService.Instance.ShowRewardedVideo(reward, _placementID);
        }

        public void ShowSkipableAds() {
            AdvertiseService.Instance.ShowSkipableAds(_placementID);
        }
    }
}
