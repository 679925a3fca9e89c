/*
 * Chooses and displays a cross-promo banner from the loaded configuration. A banner is eligible
 * only when it is active, has a positive Percent, is reported loaded by BannerLoader and has a
 * cached image. Eligible banners are weighted by Percent for a random pick. The chosen banner's
 * cached sprite is shown on the view with click and close callbacks attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GALMEZA.CrossPromo.UI;

namespace GALMEZA.CrossPromo
{
    public class BannerDisplay
    {
        private BannerConfigLoader _configLoader;
        private BannerLoader _bannerLoader;

        private BannerView _view;

        /// <summary>
        /// This reads through the config loader on every access, so the config must have loaded
        /// first; with a null Config it throws.
        /// </summary>
        private List<BannerInfo> Banners
        {
            get
            {
                return _configLoader.Config.Banners;
            }
        }
        
        public BannerDisplay(BannerView view, BannerConfigLoader configLoader,
           BannerLoader bannerLoader)
        {
            _view = view;
            _configLoader = configLoader;
            _bannerLoader = bannerLoader;
        }

        public BannerInfo GetRandomBanner()
        {
            List<WeightPair<BannerInfo>> bannerPairs = new List<WeightPair<BannerInfo>>();
            foreach (var banner in Banners)
            {
                if(CanShowBanner(banner))
                {
                    bannerPairs.Add(banner, banner.Percent);
                }
            }
            // Weights come directly from Percent. For example, eligible banners with Percent 50
            // and 25 compete for the random pick with weights 50 and 25.
            bannerPairs.SortByWeights();
            return bannerPairs.PeekRandomKey();
        }

        private bool CanShowBanner(BannerInfo bannerData)
        {
            return IsBannerActive(bannerData) && IsBannerLoaded(bannerData) &&
                IsBannerCached(bannerData);
        }

        private bool IsBannerActive(BannerInfo bannerData)
        {
            return bannerData.Active && bannerData.Percent > 0;
        }

        private bool IsBannerLoaded(BannerInfo bannerData)
        {
            return _bannerLoader.IsBannerLoaded(bannerData.Banner_ID);
        }

        private bool IsBannerCached(BannerInfo bannerData)
        {
            return BannersCache.IsImageCached(bannerData.Banner_ID);
        }

        public bool IsBannerInfoInvalid(BannerInfo banner)
        {
            return banner == null || string.IsNullOrEmpty(banner.Banner_ID);
        }

        public bool Show(BannerInfo banner,Action<BannerInfo> clickCallback, Action<BannerInfo> closeCallback)
        {
            if (IsBannerInfoInvalid(banner))
                return false;

            Sprite sprite = null;
            // This returns false without touching the view when the banner is null, its id is
            // empty, or its sprite is not in the cache.
            bool showBanner = BannersCache.GetSprite(banner.Banner_ID, out sprite);
            if (showBanner)
            {
                Show(sprite, banner,clickCallback, closeCallback);
            }
            return showBanner;
        }

        public void Show(Sprite sprite, BannerInfo banner, Action<BannerInfo> clickCallback, Action<BannerInfo> closeCallback)
        {
            _view.Show(sprite, banner).OnClick(clickCallback).OnClose(closeCallback);
        }
    }
}
