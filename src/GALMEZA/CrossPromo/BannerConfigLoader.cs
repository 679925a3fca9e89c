/*
 * Gets the banner configuration either from a local resource or by downloading JSON from a URL,
 * then reports the result through one stored callback. Load stores the callback and picks the
 * source. The download runs as a coroutine started through StaticCoroutine, since this plain class
 * cannot start coroutines itself. Config stays null until a load succeeds. The callback receives
 * false on a request error or when the JSON cannot be deserialized.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Cросс промо баннеры
/// </summary>

namespace GALMEZA.CrossPromo
{
    public class BannerConfigLoader
    {
        private string _serverConfigUrl;
        private string _localConfigPath;

        private BannersConfig _config;
        private Action<bool> _loadCallback;

        private bool _useLocalConfig;

        public BannersConfig Config
        {
            get
            {
                return _config;
            }
        }
        
        public BannerConfigLoader(string configUrl, bool useLocalConfig, string localConfig)
        {
            _useLocalConfig = useLocalConfig;
            _serverConfigUrl = configUrl;
            _localConfigPath = localConfig;
        }
        
        /// <summary>
        /// Call this before any download finishes, because SendCallback invokes the stored callback
        /// directly. A second call replaces the earlier callback.
        /// </summary>
        public void Load(Action<bool> loadCallback)
        {
            _loadCallback = loadCallback;

            if (_useLocalConfig)
            {
                _config = ResourcesExtensions.GetData<BannersConfig>(_localConfigPath);
                SendCallback(true);
            }
            else
            {
                StartLoading(_serverConfigUrl);
            }
        }

        public void StartLoading(string downloadURL)
        {
            StaticCoroutine.DoCoroutine(Load(downloadURL));
        }

        private IEnumerator Load(string downloadURL)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(downloadURL))
            {
                yield return request.Send();
                // The result starts as isDone, which is true once the awaited request has
                // finished. It is forced to false on a request error or a deserialization
                // exception.
                bool loaded = request.isDone;
                if (request.isError)
                {
                    loaded = false;
                    Debug.Log("Banners config not loaded" + request.isError);
                }
                else
                {
                    Debug.Log ("Banners config loaded!");
                    Debug.Log(request.downloadHandler.text);
                    try
                    {
                        _config = JsonConvert.DeserializeObject<BannersConfig>(request.downloadHandler.text);
                    }
                    catch(Exception ex)
                    {
                        Debug.Log("Can't get banners config: " + ex.Message);
                        loaded = false;
                    }
                }
                SendCallback(loaded);
            }
        }

        private void SendCallback(bool value)
        {
            _loadCallback.Invoke(value);
        }
    }
}
