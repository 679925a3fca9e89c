/*
 * Builds a set of cross-promotion banners from a downloaded JSON config and hands them out one at
 * a time, picked at random by weight. Once Verify reports its JSON as loaded, Init fetches the
 * config. ParseConfig then filters the entries into _banners keyed by image URL, raises
 * OnPromoBannerLoad, and opens the Banner scene additively when any entries remain.
 * GetRandomBanner waits until that parse has finished, picks a banner, downloads its image on
 * first use and passes the banner to the caller.
 */
using GALMEZA.Patterns;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

namespace GALMEZA.Banners
{
    public class BannerController : Singleton<BannerController>
    {
        #region OnPromoBannerLoad
        /// <summary>
        /// Raised once per parse: true when at least one banner survived the filter, false when
        /// none did.
        /// </summary>
        public static event Action<bool> OnPromoBannerLoad;
        #endregion

        public string MarketPrefix { get; private set; }
        /// <summary>
        /// Init always picks index 0, and each banner's bundle id is appended to it to form that
        /// banner's marketURL.
        /// </summary>
        public readonly string[] MarketPrefixs =
        {
            "https://play.google.com/store/apps/details?id=",
            "https://itunes.apple.com/ru/app/"
        };

        public bool IsInited
        {
            get
            {
                return _isInited;
            }
        }

        public const string CONFIG_NAME = "BannerConfig";

        private string _configUrl;

        private bool _isInited = false;
        private BannerConfig _config = new BannerConfig();

        /// <summary>
        /// Keyed by imageUrl, so if the config lists the same image URL twice, Add throws during
        /// parsing.
        /// </summary>
        private Dictionary<string, Banner> _banners = new Dictionary<string, Banner>();

        private void Start()
        {
        }

        private void OnEnable()
        {
            // Init starts only from this handler, so the controller stays uninitialised until
            // Verify raises the event with true while this component is enabled.
            Verify.OnJsonLoaded += OnSuccessGetJsonHandler;
        }

        private void OnDisable()
        {
            Verify.OnJsonLoaded -= OnSuccessGetJsonHandler;
        }

        private void OnSuccessGetJsonHandler(bool isJsonLoaded)
        {
            if (isJsonLoaded)
                StartCoroutine(Init());
        }
        private IEnumerator Init()
        {
            _configUrl = ContentManager.SERVER_IP + "/?file=Banners/BannersConfig";
            MarketPrefix = MarketPrefixs[0];

            if (!string.IsNullOrEmpty(_configUrl))
            {
                // ParseConfig is passed as the handler for the downloaded config.
                yield return Base.WWWLoad(_configUrl, null, null, ParseConfig);
            }
            else
            {
                ParseConfig(string.Empty);
            }
        }

        private void ParseConfig(string data)
        {
            Debug.Log("Banner Config Downloaded!");
            // Empty data keeps the previous _config. The default config holds a single TEST_ONLY
            // entry, so it yields no banners.
            if (data.Length > 0)
            {
                Debug.Log("Parsing Config");
                _config = JsonUtility.FromJson<BannerConfig>(data);
            }

            // Clearing first lets a repeated load rebuild the set instead of adding the same keys
            // again.
            _banners.Clear();

            // An entry is kept only if its ShowType is neither DONT_SHOW nor TEST_ONLY and its
            // bundle does not contain the running app's identifier, so the app never promotes
            // itself.
            foreach (var item in _config.bannersData)
            {
                if (item.ShowType == BannerConfig.DONT_SHOW)
                    continue;
                if (item.ShowType == BannerConfig.TEST_ONLY)
                    continue;
                if (item.bundle.Contains(Application.identifier))
                    continue;
                _banners.Add(item.imageUrl, new 
                    Banner { marketURL = MarketPrefix + item.bundle, ShowRate = item.ShowRate });
            }


            // Set before the event and the scene load so that LoadRandomBanner coroutines polling
            // for IsInited can proceed on their next frame.
            _isInited = true;

            Debug.Log("_banners.Keys.Count " + _banners.Keys.Count);
            OnPromoBannerLoadRecieved(_banners.Keys.Count > 0);

            if (_banners.Keys.Count == 0)
                return;

            // The scene is loaded only when there is something to show and it isn't already
            // loaded.
            if (!SceneManager.GetSceneByName("Banner").isLoaded)
                SceneManager.LoadSceneAsync("Banner", LoadSceneMode.Additive);
        }

        /// <summary>
        /// Editor menu action that writes a default config as JSON into StreamingAssets under
        /// CONFIG_NAME, overwriting any existing file.
        /// </summary>
        [ContextMenu("Create Config")]
        public void CreateConfigExample()
        {
            var serializedConfig = JsonUtility.ToJson(new BannerConfig()); // Преобразование в JSON
            Base.SaveFile(System.Text.Encoding.Default.GetBytes(serializedConfig), Application.streamingAssetsPath + Path.DirectorySeparatorChar + CONFIG_NAME,
                Base.SaveMode.Rewrite);
        }

        public void GetRandomBanner(System.Action<Banner> callback)
        {
            StartCoroutine(LoadRandomBanner(callback));
        }

        /// <summary>
        /// Polls once per frame until initialised, then picks an image URL using each banner's
        /// ShowRate as its chance; Keys and Values enumerate in matching order, so the two arrays
        /// line up.
        /// </summary>
        private IEnumerator LoadRandomBanner(System.Action<Banner> callback)
        {
            while (true)
            {
                if (IsInited)
                {
                    var banners_keys = _banners.Keys.ToArray();
                    var banners_chances = _banners.Values.Select(x => x.ShowRate).ToArray();
                    var randomImageUrl = banners_keys.PickRandomWithPercents(banners_chances);
                    Debug.Log("RND " + randomImageUrl);

                    // If another request is already downloading this image, this waits for it
                    // instead of starting a second download.
                    while (_banners[randomImageUrl].IsLoading)
                    {
                        yield return null;
                    }

                    // Load image if not loaded or loading
                    if (!_banners[randomImageUrl].IsLoaded)
                    {

                        _banners[randomImageUrl].IsLoading = true;
                        Action<Sprite> action = (Sprite sprite) =>
                        {
                            _banners[randomImageUrl].sprite = sprite;
                            _banners[randomImageUrl].IsLoaded = true;
                            _banners[randomImageUrl].IsLoading = false;
                        };
                        // load image
                        yield return Load(randomImageUrl, action);
                        // Cleared again because the callback above runs only on success; after a
                        // failed download the banner is still passed on with no sprite and will be
                        // fetched again on the next pick.
                        _banners[randomImageUrl].IsLoading = false;
                    }

                    callback.Invoke(_banners[randomImageUrl]);
                    yield break;
                }
                else
                {
                    Debug.Log("!IsInited");
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Wraps the downloaded texture in a sprite cut from a fixed 1280x720 rect at the origin,
        /// with a bottom-left pivot. On a download error the callback is never called.
        /// </summary>
        IEnumerator Load(string url, Action<Sprite> callback)
        {
            var www = new WWW(url);
            yield return www;
            Debug.Log("[BannerController] Load Image " + url);
            if (null != www.error)
            {
                Debug.Log("[BannerController] Load Image Error .. " + www.error);
                yield break; //Не нашли или не загрузили
            }

            if (null != www.texture)
            {
                callback(Sprite.Create(www.texture, new Rect(0, 0, 1280, 720), Vector2.zero));
            }
        }

        /// <summary>
        /// Loads any image URL into a sprite without touching _banners.
        /// </summary>
        public void LoadBanner(string url, Action<Sprite> callback)
        {
            StartCoroutine(Load(url, callback));
        }

        private void OnPromoBannerLoadRecieved(bool isLoad)
        {
            OnPromoBannerLoad?.Invoke(isLoad);
        }
    }
}
