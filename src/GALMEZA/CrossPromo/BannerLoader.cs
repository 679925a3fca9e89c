/*
 * Downloads the banner images listed in the current config, caches each one to disk, and records
 * per banner ID whether it loaded. Load starts UpdateBanners as a coroutine on the shared
 * coroutine host. If the config version stored for the app matches the config, only banners
 * missing from the cache are fetched; otherwise every banner is fetched and the new version is
 * stored. When the pass ends, IsLoadComplete is set and the callback runs, after which CleanUnused
 * may delete cached files that the config no longer lists.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;

namespace GALMEZA.CrossPromo
{
    public class BannerLoader
    {
        public bool IsLoadComplete { get; private set; }
        BannerConfigLoader _configLoader;
        Action _completeUpdateCallback;
        string _serverIP;

        /// <summary>
        /// Maps each banner ID to the outcome of its last load attempt; a later attempt for the
        /// same ID overwrites the earlier one.
        /// </summary>
        Dictionary<string, bool> _loadResults = new Dictionary<string, bool>();

        public BannerLoader(BannerConfigLoader configLoader, string serverIP)
        {
            _configLoader = configLoader;
            _serverIP = serverIP;
        }

        /// <summary>
        /// Read on every access, so it reflects whatever config the loader holds at that moment.
        /// </summary>
        BannersConfig Config { get { return _configLoader.Config; } }

        public bool IsBannerLoaded(string ID)
        {
            // Unknown IDs count as not loaded.
            return _loadResults.ContainsKey(ID) && _loadResults[ID];
        }

        public void Load(Action completeUpdateCallback)
        {
            _completeUpdateCallback = completeUpdateCallback;
            StaticCoroutine.DoCoroutine(UpdateBanners());
        }

        public void CleanUnused()
        {
            // Before the first loading pass finishes, the call does nothing.
            if (IsLoadComplete)
            {
                var bannerNames = BannersCache.GetCachedFilesNames();
                foreach (var banner in bannerNames)
                {
                    if (IsBannerUnused(banner))
                        BannersCache.RemoveImageFromCache(banner);
                }
            }
        }

        private bool IsBannerUnused(string bannerID)
        {
            return !Config.Banners.Exists(x => x.Banner_ID == bannerID);
        }

        IEnumerator UpdateBanners()
        {
            if (ConfigurationVerify.CompareVersion(Config.Version, Config.Application_ID))
                yield return LoadUncachedBanners();
            else
            {
                yield return LoadBanners();

                // The version is saved even when some downloads failed. Failed banners were not
                // cached, so the next run takes the uncached path and retries only those.
                ConfigurationVerify.SaveConfiguration(Config.Version, Config.Application_ID);
            }

            IsLoadComplete = true;
            // The callback is invoked without a null check, so Load needs a non-null callback.
            _completeUpdateCallback();
        }

        IEnumerator LoadUncachedBanners()
        {
            foreach (var banner in Config.Banners)
            {
                if (!BannersCache.IsImageCached(banner.Banner_ID))
                    yield return Load(banner);
                else
                    AddToResultStorage(banner, true);
            }
        }

        IEnumerator LoadBanners()
        {
            foreach (var banner in Config.Banners)
                yield return Load(banner);
        }

        IEnumerator Load(BannerInfo bannerData)
        {
            yield return Load(WebLoadingConstants.GetLoadFileURL(_serverIP, bannerData.Banner_File), bannerData.Banner_ID, isLoaded => { AddToResultStorage(bannerData, isLoaded); });
        }

        IEnumerator Load(string downloadURL, string bannerID, Action<bool> loadResult)
        {
            Debug.Log("Start load banner :" + downloadURL);
            UnityWebRequest www = UnityWebRequest.GetTexture(downloadURL);
            while (!www.isDone)
                yield return www.Send();
            if (www.isError)
            {
                Debug.Log(string.Format("Banner {0} download failed: {1}", bannerID, www.error));
                loadResult(false);
            }
            else
            {
                Texture2D loadImage = DownloadHandlerTexture.GetContent(www);
                if (loadImage)
                {
                    BannersCache.CacheImage(bannerID, loadImage);
                    loadResult(true);
                }
                else
                {
                    Debug.Log("Banner {0} download failed: no banner texture");
                    loadResult(false);
                }
            }
        }

        void AddToResultStorage(BannerInfo bannerData, bool isLoaded)
        {
            _loadResults[bannerData.Banner_ID] = isLoaded;
        }
    }
}
