/*
 * Keeps a persistent copy of the promo banner. Its button opens the stored link and then hides the
 * root. Show decides whether to reveal the banner from a show counter stored in PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GALMEZA.CrossPromo
{
    public class BannerControllerRuntime : MonoBehaviour
    {
        public static BannerControllerRuntime Instance;

        [SerializeField]
        private Image _mainImage;

        [SerializeField]
        private Button _clickButton;

        [SerializeField]
        private GameObject _root;

        private string _url = string.Empty;

        private int _showsCount;

        /// <summary>
        /// Only a non-null sprite registers this object as Instance, and OnDisable clears it again.
        /// The object survives scene loads and starts hidden.
        /// </summary>
        public void Init(Sprite sprite, string URL)
        {
            if(sprite != null)
            {
                Instance = this;
            }
            _url = URL;
            DontDestroyOnLoad(gameObject);
            _mainImage.sprite = sprite;
            _clickButton.onClick.RemoveAllListeners();
            _clickButton.onClick.AddListener(ShowAd);
            _clickButton.onClick.AddListener(Hide);
            Hide();
        }

        void OnDisable()
        {
            Instance = null;
        }

        private void ShowAd()
        {
            Application.OpenURL(_url);
        }

        public void Show()
        {
            // When the stored counter is 1 or absent, the banner always shows. Later calls show it
            // with about a one-in-three chance. For example, counter 1 shows and stores 2; counter
            // 2 shows only if the random draw is below 0.33333.
            int showCount = PlayerPrefs.GetInt("Shows", 1);
            if (showCount == 1)
            {
                _root.SetActive(true);
            }
            else if (showCount > 1)
            {
                if (UnityEngine.Random.Range(0f,1f) < 0.33333f)
                {
                    _root.SetActive(true);
                }

            }

            showCount++;

            PlayerPrefs.SetInt("Shows", showCount);
        }

        public void Hide()
        {
            _root.SetActive(false);
        }
    }
}
