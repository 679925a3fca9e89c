// Stand-in for Unity's AssetBundle Manager (AssetBundles.AssetBundleManager, AssetBundleLoadOperation): bundles downloaded through WWW.LoadFromCacheOrDownload, levels loaded through SceneManager once their bundle is in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GALMEZA.Patterns;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public class AssetBundleManager : MonoBehaviour
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();
        static readonly Dictionary<string, WWW> loading = new Dictionary<string, WWW>();
        static readonly Dictionary<string, string> errors = new Dictionary<string, string>();
        static readonly Dictionary<string, UnityWebRequest> requests = new Dictionary<string, UnityWebRequest>();
        static readonly List<KeyValuePair<string, WWW>> finished = new List<KeyValuePair<string, WWW>>();   // in, not yet reported
        static AssetBundleManager driver;
        static bool wasDownloading;

        public static AssetBundleManifest AssetBundleManifestObject;
        public static string BaseDownloadingURL = "";
        public static bool atleastOne;

        // Each frame while a bundle downloads, and once as it is in: its name, its request (a BufferingDownloadHandler, handed the
        // bytes when the download is in: the transfer comes whole) and its size (0 until it is in); once when all are in: "" (null, 0).
        public static event Action<string, UnityWebRequest, int> DownloadingAsset = delegate { };

        // A new run of the app (EngineHost.Reset): nothing downloaded, no manifest, no listeners.
        static void Reset()
        {
            loaded.Clear(); loading.Clear(); errors.Clear(); requests.Clear(); finished.Clear();
            driver = null; wasDownloading = false; atleastOne = false;
            AssetBundleManifestObject = null; BaseDownloadingURL = "";
            DownloadingAsset = delegate { };
        }

        static string Key(string bundleName) { return (bundleName ?? "").ToLowerInvariant(); }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            BaseDownloadingURL = absolutePath.EndsWith("/") ? absolutePath : absolutePath + "/";
        }

        // The bundle's version: its hash in the manifest ("manifest <name> <hash> ..." lines), folded to an int; 0 when not listed.
        static int VersionOf(string key)
        {
            if (AssetBundleManifestObject == null) return 0;
            foreach (string[] e in AssetBundleManifestObject.m_Bundles)
            {
                if (e.Length < 3 || Key(e[1]) != key) continue;
                uint h = 2166136261;
                foreach (char c in e[2]) h = (h ^ c) * 16777619;
                return (int)(h & 0x7fffffff);
            }
            return 0;
        }

        /// <summary>
        /// isLoadingAssetBundleManifest is ignored and no dependencies are loaded here, while the
        /// sample manager loads a bundle's dependencies from the manifest unless the manifest
        /// itself is being loaded.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest)
        {
            string key = Key(assetBundleName);
            // A second call for a bundle that is loading or loaded does nothing here, while the
            // sample manager counts it as one more reference to the bundle.
            if (loaded.ContainsKey(key) || loading.ContainsKey(key)) return;
            errors.Remove(key);
            loading[key] = WWW.LoadFromCacheOrDownload(BaseDownloadingURL + key, VersionOf(key));
            requests[key] = new UnityWebRequest(BaseDownloadingURL + key, "GET") { downloadHandler = new BufferingDownloadHandler() };
            wasDownloading = true;
            if (driver == null)
            {
                driver = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
                DontDestroyOnLoad(driver.gameObject);
            }
        }

        // Moves finished downloads to the loaded (or failed) bundles.
        static void Poll()
        {
            foreach (KeyValuePair<string, WWW> p in new List<KeyValuePair<string, WWW>>(loading))
            {
                if (!p.Value.isDone) continue;
                loading.Remove(p.Key);
                AssetBundle bundle = p.Value.error == null ? p.Value.assetBundle : null;
                if (bundle != null) { loaded[p.Key] = bundle; atleastOne = true; finished.Add(p); }
                else
                {
                    errors[p.Key] = p.Value.error ?? "not an asset bundle";
                    Debug.LogError("AssetBundleManager: failed downloading " + p.Key + " from " + p.Value.url + ": " + errors[p.Key]);
                }
            }
        }

        void Update()
        {
            foreach (KeyValuePair<string, WWW> p in loading) if (!p.Value.isDone) { Report(p); break; }   // one still coming; those in, below
            Poll();
            foreach (KeyValuePair<string, WWW> p in finished) Report(p);
            finished.Clear();
            if (loading.Count == 0 && wasDownloading) { wasDownloading = false; DownloadingAsset(string.Empty, null, 0); }
        }

        static void Report(KeyValuePair<string, WWW> p)
        {
            DownloadHandler handler = requests[p.Key].downloadHandler;
            if (p.Value.isDone && p.Value.error == null && !handler.isDone) handler.Deliver(p.Value.bytes);
            DownloadingAsset(p.Key, requests[p.Key], p.Value.bytes.Length);
        }

        public static bool IsBundleLoaded(string assetBundleName) { Poll(); return loaded.ContainsKey(Key(assetBundleName)); }

        public static bool IsBundleLoading(string assetBundleName) { Poll(); return loading.ContainsKey(Key(assetBundleName)); }

        internal static string ErrorOf(string key) { string e; return errors.TryGetValue(key, out e) ? e : null; }

        // Loaded, or kept by an earlier WWW.LoadFromCacheOrDownload of the same url and version (Caching's folder, keyed as WWW keys it).
        public static bool IsBundleCached(string assetBundleName)
        {
            string key = Key(assetBundleName);
            if (IsBundleLoaded(key)) return true;
            string hash;
            using (SHA1 sha = SHA1.Create())
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(BaseDownloadingURL + key))).Replace("-", "");
            return File.Exists(Path.Combine(Caching.Folder, hash, VersionOf(key).ToString()));
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            LoadAssetBundle(assetBundleName, false);
            return new AssetBundleLoadLevelOperation(Key(assetBundleName), levelName, isAdditive);
        }
    }

    // Runs as a coroutine (StartCoroutine(operation)) until it is done.
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone(); }
        public void Reset() { }
        public abstract bool IsDone();
    }

    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        readonly string bundleKey, levelName;
        readonly bool isAdditive;
        AsyncOperation request;
        bool failed;

        public AssetBundleLoadLevelOperation(string bundleKey, string levelName, bool isAdditive)
        {
            this.bundleKey = bundleKey; this.levelName = levelName; this.isAdditive = isAdditive;
        }

        public override bool IsDone()
        {
            if (failed) return true;
            if (request == null)
            {
                if (AssetBundleManager.IsBundleLoading(bundleKey)) return false;
                if (!AssetBundleManager.IsBundleLoaded(bundleKey))
                {
                    failed = true;
                    Debug.LogError("AssetBundleManager: level " + levelName + " not loaded, bundle " + bundleKey + ": " + AssetBundleManager.ErrorOf(bundleKey));
                    return true;
                }
                request = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
                if (request == null) { failed = true; return true; }
            }
            return request.isDone;
        }
    }
}
