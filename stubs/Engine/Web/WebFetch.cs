// Stand-in for Unity's engine: the transfer behind WWW and UnityWebRequest (HttpClient, host map, local files).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class WebResult
    {
        public byte[] data = new byte[0];
        public string error;            // transfer error (offline, refused, missing file); null when an answer came
        public long responseCode;
        public string statusLine;       // e.g. "404 Not Found"
    }

    // One request, started at once; its Task is polled from the player loop (isDone / keepWaiting).
    internal sealed class WebFetch
    {
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false })
        { Timeout = TimeSpan.FromSeconds(60) };

        readonly Task<WebResult> task;
        public WebFetch(Task<WebResult> task) { this.task = task; }

        public bool IsCompleted { get { return task.IsCompleted; } }
        public WebResult Result { get { return task.IsCompleted ? task.Result : null; } }
        /// <summary>Runs `done` when the transfer ends (at once if it has; else on the transfer's thread).</summary>
        public void WhenDone(Action done) { task.ContinueWith(t => done(), TaskContinuationOptions.ExecuteSynchronously); }

        public static WebFetch Start(string url, string method)
        {
            string path = LocalPath(url);
            if (path != null) return new WebFetch(Task.FromResult(ReadFile(path)));
            string error;
            Uri target = MapHost(url, out error);
            if (target == null) return new WebFetch(Task.FromResult(new WebResult { error = error }));
            var req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), target);
            return new WebFetch(Task.Run(() => Send(req)));
        }

        static async Task<WebResult> Send(HttpRequestMessage req)
        {
            var r = new WebResult();
            try
            {
                using (var resp = await Client.SendAsync(req).ConfigureAwait(false))
                {
                    r.data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    r.responseCode = (int)resp.StatusCode;
                    r.statusLine = r.responseCode + " " + resp.ReasonPhrase;
                }
            }
            catch (TaskCanceledException) { r.error = "Request timeout"; }
            catch (HttpRequestException) { r.error = "Cannot connect to destination host"; }
            catch (Exception e) { r.error = e.Message; }
            finally { req.Dispose(); }
            return r;
        }

        // file:// URLs, Android's jar:file://...!/assets/ (the StreamingAssets) and plain paths read the local file.
        static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
            {
                int i = url.IndexOf("!/assets/", StringComparison.Ordinal);
                return i < 0 ? url : Path.Combine(Application.streamingAssetsPath, url.Substring(i + 9));
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(url.Substring(7));
                return p.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase) ? p.Substring(9) : p;
            }
            return url.Contains("://") ? null : url;
        }

        static WebResult ReadFile(string path)
        {
            try { return new WebResult { data = File.ReadAllBytes(path), responseCode = 0 }; }
            catch (Exception) { return new WebResult { error = "Couldn't open file " + path }; }
        }

        // GAME_HOST_MAP = "name=127.0.0.1:port,..." : a named host (or "host:port") goes to the mapped local port;
        // 127.0.0.1 / localhost pass unchanged; any other host fails as on a device that is offline.
        static Uri MapHost(string url, out string error)
        {
            error = null;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                error = "Invalid URL: " + url;
                return null;
            }
            string hostPort = uri.Host + ":" + uri.Port, mapped = null;
            foreach (string entry in (Environment.GetEnvironmentVariable("GAME_HOST_MAP") ?? "").Split(','))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0) continue;
                string key = entry.Substring(0, eq).Trim();
                if (string.Equals(key, hostPort, StringComparison.OrdinalIgnoreCase)) { mapped = entry.Substring(eq + 1).Trim(); break; }
                if (string.Equals(key, uri.Host, StringComparison.OrdinalIgnoreCase)) mapped = entry.Substring(eq + 1).Trim();
            }
            if (mapped != null)
                return new Uri("http://" + mapped + uri.PathAndQuery);
            if (uri.IsLoopback) return uri;
            error = "Cannot resolve destination host";
            return null;
        }
    }
}
