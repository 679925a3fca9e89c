/*
 * Drives the cross-promo flow: it loads the banner config, then downloads banners, then optionally
 * shows a random one, and reports to a statistics server. The constructor wires the config loader,
 * banner loader, statistics connection and display, binding the display to the first BannerView
 * found in the scene. LoadAndShow and LoadPromo run the same chain and differ only in whether
 * ShowBanner runs once banners finish loading. Callers follow progress through the public flags
 * and through one load, one show and one close callback.
 */
using UnityEngine;
using GALMEZA.CrossPromo.UI;
using System;
using GALMEZA.CrossPromo.Statistic;

namespace GALMEZA.CrossPromo
{
    public class PromoDirector
    {
        private BannerConfigLoader _configLoader;
        private BannerLoader _bannerLoader;
        private PromoStatistic _statistics;
        private BannerDisplay _display;

        /// <summary>
        /// Public and writable; set by the load handlers.
        /// </summary>
        public bool IsConfigLoaded = false;
        public bool BannersLoaded = false;
        /// <summary>
        /// Link of the banner most recently shown successfully; left unchanged when a show fails.
        /// </summary>
        public string URL;
        Action<bool> _loadConfigCallback;
        Action<bool> _showCallback;
        Action _closeCallback;
        public PromoDirector(
            bool useLocalConfig,
            string configURL,
            string localConfigPath,
            JsonCollection statServer,
            JsonCollection bannersServer)
        {
            _configLoader = new BannerConfigLoader(configURL, useLocalConfig, localConfigPath);
            _bannerLoader = new BannerLoader(_configLoader, WebLoadingConstants.GetServerIP(bannersServer.IPAdress, bannersServer.Port.ToString()));
            _statistics = new PromoStatistic(statServer.IPAdress, statServer.Port);

            _display = new BannerDisplay(UnityEngine.Object.FindObjectOfType<BannerView>(), _configLoader, _bannerLoader);
        }

        public void LoadAndShow()
        {
            LoadConfig(x => LoadConfigHandler(x, true));    
        }

        public void LoadPromo()
        {
            LoadConfig(x => LoadConfigHandler(x, false));
        }

        private void LoadConfig(Action<bool> callback)
        {
            _configLoader.Load(callback);
        }

        private void LoadBanners(Action callback)
        {
            _bannerLoader.Load(callback);
        }

        private void LoadConfigHandler(bool isSuccess, bool showAfterLoad)
        {
            IsConfigLoaded = isSuccess;
            // The load callback fires as soon as the config attempt ends, before any banner is
            // downloaded. On failure, no banner load starts.
            SendLoadCallback(isSuccess);
            
            if (isSuccess)
            {
                LoadBanners(()=> { 
                    BannersLoaded = true;
                    if (showAfterLoad)
                        ShowBanner(); 
                });
            }
        }

        public void ShowBanner()
        {                     
            var banner = _display.GetRandomBanner();
            
            bool success = _display.Show(banner, ViewClickHandler, ViewCloseHandler);
            if (success)
                URL = banner.Banner_Link;
            // The show callback fires whether or not the banner appeared; statistics are sent only
            // for a successful show.
            SendShowCallback(success);

            if (success)
                SendStatisticsShow(banner);

            // Cleanup runs after every show attempt but takes effect only once a banner loading
            // pass has completed.
            _bannerLoader.CleanUnused();
        }

        private void SendStatisticsShow(BannerInfo banner)
        {
            var config = _configLoader.Config;
            _statistics.SendShow(config.Version, config.Application_ID, banner.Banner_ID);
        }

        private void ViewClickHandler(BannerInfo banner)
        {
            // Opens the link first, then reports the click.
            Application.OpenURL(banner.Banner_Link);
            
            SendStatisticsClick(banner);
        }

        private void ViewCloseHandler(BannerInfo banner)
        {
            SendCloseCallback();
        }

        private void SendStatisticsClick(BannerInfo banner)
        {
            var config = _configLoader.Config;
            _statistics.SendClick(config.Version, config.Application_ID, banner.Banner_ID);
        }

        /// <summary>
        /// Each Subscribe call replaces the previous callback rather than adding to it, so only one
        /// listener per event is kept.
        /// </summary>
        public void SubscribeOnLoad(Action<bool> loadCallback)
        {
            _loadConfigCallback = loadCallback;
        }

        public void SubscribeOnClose(Action closeCallback)
        {
            _closeCallback = closeCallback;
        }                                                  

        public void SubscribeOnShow(Action<bool> showCallback)
        {
            _showCallback = showCallback;                                       
        }

        void SendLoadCallback(bool isSuccess)
        {
            if (_loadConfigCallback != null)
                _loadConfigCallback(isSuccess);
        }

        void SendCloseCallback()
        {
            if (_closeCallback != null)
                _closeCallback();
        }
        void SendShowCallback(bool isSuccess)
        {
            if (_showCallback != null)
                _showCallback(isSuccess);
        }

    }
}
