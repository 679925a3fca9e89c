/*
 * Scene component that shows one banner sprite on a canvas and forwards close and click events,
 * with the shown BannerInfo, to callbacks. Show, OnClick and OnClose return the same view so calls
 * can be chained. Each On call replaces the earlier callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.CrossPromo.UI
{
    public class BannerView : MonoBehaviour
    {
        [SerializeField]
        private Image _bannerImage;
        [SerializeField]
        private GameObject _bannerCanvas;
        [SerializeField]
        private GameObject _background;

        BannerInfo _banner;
        Action<BannerInfo> _closeCallback;
        Action<BannerInfo> _clickCallback;

        public Image GetBannerImage()
        {
            return _bannerImage;
        }

        public BannerView Show(Sprite sprite, BannerInfo info)
        {
            SetActiveView(true);
            SetView(sprite, info);
            return this;
        }

        void SetView(Sprite sprite, BannerInfo info)
        {
            _bannerImage.sprite = sprite;
            // Stored so that close and click callbacks report the banner shown last.
            _banner = info;
        }
        
        public void Close()
        {
            // The view is hidden before the close callback runs.
            SetActiveView(false);
            OnCloseRecieved();
        }

        /// <summary>
        /// Clicking leaves the banner visible; only the click callback runs.
        /// </summary>
        public void Click()
        {
            OnClickRecieved();
        }

        public BannerView OnClose(Action<BannerInfo> callback)
        {
            _closeCallback = callback;
            
            return this;
        }

        public BannerView OnClick(Action<BannerInfo> callback)
        {
            _clickCallback = callback;
            
            return this;
        }

        void OnCloseRecieved()
        {
            if (_closeCallback != null)
                _closeCallback(_banner);
        }
        void OnClickRecieved()
        {
            if (_clickCallback != null)
                _clickCallback(_banner);
        }

        void SetActiveView(bool isActive)
        {
            _bannerCanvas.SetActive(isActive);
            // The background is optional; an unassigned one is skipped.
            if (_background)
                _background.SetActive(isActive);
        }
    }
}
