/*
 * Displays one promo banner. On Awake it asks BannerController for a random banner, and when one
 * arrives it puts the sprite into the image and turns on the panel, the extra panels and the close
 * button. SetActiveBanner shows or hides all of these together and raises OnPromoBannerClosed when
 * a visible banner is hidden. OpenBanner sends the user to the banner's store page.
 */
using GALMEZA.Patterns;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Banners
{
    public class BannerListener : MonoBehaviour
    {
        #region OnPromoBannerClosed
        /// <summary>
        /// Raised only on a visible-to-hidden transition, not on every SetActiveBanner(false) call.
        /// </summary>
        public static event Action OnPromoBannerClosed;
        #endregion

        [SerializeField]
        private Banner _active;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private GameObject[] _panels;
        [SerializeField]
        private GameObject _closeButton;
        [SerializeField]
        private Image _image;
        /// <summary>
        /// Visibility is read from the main panel alone, not from the extra panels.
        /// </summary>
        private bool IsActive { get { return _panel.activeInHierarchy; } }

        private void Awake()
        {
            BannerController.Instance.GetRandomBanner(ShowBanner);
        }

        [ContextMenu("Show Banner")]
        public void ShowBanner(Banner banner)
        {

            Debug.Log("ShowBanner");
            _active = banner;
            SetSprite(banner.sprite);

            SetActiveBanner(true);
            _closeButton.SetActive(true);
        }

        /// <summary>
        /// Polls every frame until _active reports its image as loaded, then applies the sprite. It
        /// runs only when started with StartCoroutine.
        /// </summary>
        private IEnumerator WaitForShow()
        {
            while (true)
            {
                if (_active.IsLoaded)
                {
                    SetSprite(_active.sprite);
                    yield return null;
                    break;
                }
                yield return null;
            }
        }

        private void SetSprite(Sprite sprite)
        {
            _image.sprite = sprite;
        }

        /// <summary>
        /// The close button changes only after delay seconds, and only when this is started with
        /// StartCoroutine.
        /// </summary>
        public IEnumerator SetActiveCloseButton(bool state, float delay)
        {
            yield return new WaitForSeconds(delay);
            _closeButton.SetActive(state);
        }

        /// <summary>
        /// Show and Hide banner
        /// </summary>
        public void SetActiveBanner(bool state)
        {
            // Checked before the panel changes so that IsActive still reflects the previous state.
            if (IsActive && !state)
            {
                OnPromoBannerClosedRecieved();
            }
            _panel.SetActive(state);
            foreach (var p in _panels)
            {
                p.SetActive(state);
            }
        }

        public void OpenBanner()
        {
            Application.OpenURL(_active.marketURL);
        }

        private void OnPromoBannerClosedRecieved()
        {
            OnPromoBannerClosed?.Invoke();
        }
    }
}
