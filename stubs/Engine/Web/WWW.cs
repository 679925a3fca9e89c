// Stand-in for Unity's engine: WWW (a download polled from the player loop; `yield return www` waits for it).
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebFetch m_Fetch;
        readonly string m_CacheFile;     // LoadFromCacheOrDownload: where the download is kept
        WebResult m_Result;
        Texture2D m_Texture;
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, null) { }

        WWW(string url, string cacheFile)
        {
            this.url = url;
            m_CacheFile = cacheFile;
            m_Fetch = WebFetch.Start(cacheFile != null && File.Exists(cacheFile) ? cacheFile : url, "GET");
        }

        public string url { get; private set; }

        // The bundle is kept in Caching's folder under (url, version); a later call with both the same reads it from there.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string key;
            using (SHA1 sha = SHA1.Create())
                key = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(url ?? ""))).Replace("-", "");
            return new WWW(url, Path.Combine(Caching.Folder, key, version.ToString()));
        }

        WebResult Poll()
        {
            if (m_Result == null && m_Fetch.IsCompleted)
            {
                m_Result = m_Fetch.Result;
                if (m_CacheFile != null && Failure(m_Result) == null && !File.Exists(m_CacheFile))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(m_CacheFile));
                    File.WriteAllBytes(m_CacheFile, m_Result.data);
                }
            }
            return m_Result;
        }

        static string Failure(WebResult r)
        {
            if (r.error != null) return r.error;
            return r.responseCode >= 400 ? r.statusLine : null;
        }

        public bool isDone { get { return Poll() != null; } }
        public override bool keepWaiting { get { return !isDone; } }
        public float progress { get { return isDone ? 1f : 0f; } }

        /// <summary>null while loading and on success; the transfer error or the HTTP status line ("404 Not Found").</summary>
        public string error { get { WebResult r = Poll(); return r == null ? null : Failure(r); } }

        public byte[] bytes { get { WebResult r = Poll(); return r == null ? new byte[0] : r.data; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>The downloaded PNG/JPEG as a texture; null while loading, on error, or when the bytes are no image.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && isDone && error == null)
                {
                    var t = new Texture2D(2, 2);
                    if (t.LoadImage(bytes)) m_Texture = t;
                }
                return m_Texture;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && isDone && error == null)
                    m_Bundle = AssetBundle.FromBytes(bytes, url == null ? "" : url.Substring(url.LastIndexOf('/') + 1));
                return m_Bundle;
            }
        }

        public void Dispose() { }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
