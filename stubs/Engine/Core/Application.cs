// Stand-in for Unity's engine: Application (paths, platform, network reachability, quit, logMessageReceived, legacy level loading).
using System;
using System.Globalization;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        // the game is built for Android (UNITY_ANDROID)
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string identifier { get { return "com.DefaultCompany.Game"; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;

        // The network is what GAME_HOST_MAP maps: with no host mapped every request fails, as on a device that is offline.
        public static NetworkReachability internetReachability
        {
            get
            {
                return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_HOST_MAP"))
                    ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string n = CultureInfo.CurrentUICulture.EnglishName;
                if (string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name)) return SystemLanguage.English; // invariant culture
                n = n.Split(' ', '(')[0];
                if (n == "Norwegian" || n.StartsWith("Norwegian")) return SystemLanguage.Norwegian;
                if (n == "Serbian" || n == "Croatian" || n == "Bosnian") return SystemLanguage.SerboCroatian;
                SystemLanguage l;
                return Enum.TryParse(n, out l) ? l : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { EngineHost.QuitRequested = true; }
        public static void CaptureScreenshot(string filename, int superSize)
        {
            // nothing is rendered in the stand-in: the shot is a blank image of the screen's size times superSize
            int k = Math.Max(1, superSize);
            File.WriteAllBytes(filename, new Texture2D(Screen.width * k, Screen.height * k).EncodeToPNG());
            Debug.Log("Application.CaptureScreenshot: " + filename + " (blank: nothing is rendered in the stand-in)");
        }

        // legacy level API, handed on to SceneManager
        public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }
        public static void LoadLevelAdditive(string name) { SceneManager.LoadScene(name, LoadSceneMode.Additive); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (s_InHandler) return;   // a handler that logs does not loop
            s_InHandler = true;
            try { EngineHost.Raise(logMessageReceived, condition, stackTrace, type); }
            finally { s_InHandler = false; }
        }
        [ThreadStatic] static bool s_InHandler;
        internal static void Reset() { logMessageReceived = null; targetFrameRate = -1; }
    }
}
