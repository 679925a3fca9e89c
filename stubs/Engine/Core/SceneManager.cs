// Stand-in for Unity's engine: UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) over the host's scene table.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        SceneManager.SceneData Data { get { return SceneManager.Get(m_Handle); } }
        public int handle { get { return m_Handle; } }
        public string name { get { var d = Data; return d != null ? d.name : null; } }
        public bool isLoaded { get { var d = Data; return d != null && d.isLoaded; } }
        public bool IsValid() { return Data != null; }
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return EngineHost.LiveObjects().Where(g => g.transform.parent == null && g.m_Scene == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public int handle; public string name; public bool isLoaded; }

        sealed class LoadRequest { public int buildIndex; public LoadSceneMode mode; public SceneLoadOperation op; public int frame; }
        sealed class SceneLoadOperation : AsyncOperation { internal void Done() { SetDone(); } }

        static readonly List<string> s_BuildNames = new List<string>();
        static readonly Dictionary<string, Action> s_Build = new Dictionary<string, Action>();
        static readonly List<SceneData> s_Scenes = new List<SceneData>();   // loaded (and loading) scenes
        static readonly List<LoadRequest> s_Requests = new List<LoadRequest>();
        static int s_NextHandle = 1, s_Active, s_Loading;
        static bool s_Busy;
        static SceneData s_DontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        // ---- host side ----
        internal static void Register(string name, Action build)
        {
            if (!s_BuildNames.Contains(name)) s_BuildNames.Add(name);
            s_Build[name] = build;
        }
        internal static SceneData Get(int handle)
        {
            if (s_DontDestroy != null && handle == s_DontDestroy.handle) return s_DontDestroy;
            return s_Scenes.FirstOrDefault(s => s.handle == handle);
        }
        internal static int DontDestroyScene
        {
            get
            {
                if (s_DontDestroy == null) s_DontDestroy = new SceneData { handle = s_NextHandle++, name = "DontDestroyOnLoad", isLoaded = true };
                return s_DontDestroy.handle;
            }
        }
        internal static int SceneForNewObjects() { return s_Loading != 0 ? s_Loading : GetActiveScene().handle; }

        internal static void Reset()
        {
            s_Scenes.Clear(); s_Requests.Clear();
            s_Active = s_Loading = 0; s_Busy = false; s_DontDestroy = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }

        // ---- queries ----
        public static Scene GetActiveScene()
        {
            if (Get(s_Active) == null)
            {
                // Unity always has an active scene: before any load it is an empty, untitled one
                SceneData d = s_Scenes.FirstOrDefault(s => s.isLoaded);
                if (d == null) { d = new SceneData { handle = s_NextHandle++, name = "", isLoaded = true }; s_Scenes.Add(d); }
                s_Active = d.handle;
            }
            return new Scene(s_Active);
        }
        public static Scene GetSceneByName(string name)
        {
            SceneData d = s_Scenes.FirstOrDefault(s => s.name == name) ?? s_Scenes.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
            return new Scene(d != null ? d.handle : 0);
        }
        public static bool SetActiveScene(Scene scene)
        {
            SceneData d = Get(scene.handle);
            if (d == null || !d.isLoaded || d == s_DontDestroy) return false;
            Scene old = new Scene(s_Active);
            s_Active = d.handle;
            if (old != scene) EngineHost.Raise(activeSceneChanged, old, scene);
            return true;
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A null or non-root object or an invalid scene is silently ignored here, where Unity
            // reports each of them as an error.
            if (go == null || !scene.IsValid() || go.transform.parent != null) return;
            go.m_Scene = scene.handle;
        }

        // ---- loading ----
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Request(IndexOf(sceneName, sceneName), mode, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int i = IndexOf(sceneName, sceneName);
            return i < 0 ? null : Request(i, mode, new SceneLoadOperation());
        }

        [Obsolete] public static bool UnloadScene(string sceneName) { return Unload(GetSceneByName(sceneName)); }

        static int IndexOf(string name, string shown)
        {
            string n = (name ?? "").Replace('\\', '/');
            n = n.Substring(n.LastIndexOf('/') + 1);
            if (n.EndsWith(".unity")) n = n.Substring(0, n.Length - 6);
            int i = s_BuildNames.IndexOf(n);
            if (i < 0) i = s_BuildNames.FindIndex(x => string.Equals(x, n, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
                Debug.LogError("Scene '" + shown + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded. To add a scene to the build settings use the menu File->Build Settings...");
            return i;
        }

        static AsyncOperation Request(int buildIndex, LoadSceneMode mode, SceneLoadOperation op)
        {
            if (buildIndex < 0) return null;
            s_Requests.Add(new LoadRequest { buildIndex = buildIndex, mode = mode, op = op, frame = Time.frameCount });
            if (op == null && !EngineHost.s_InFrame) Tick();   // called by the host between frames: load at once
            return op;
        }

        // runs queued loads: synchronous ones at the end of the frame they were asked in, async ones on a later frame
        internal static void Tick()
        {
            if (s_Busy) return;
            s_Busy = true;
            try
            {
                for (int guard = 0; guard < 64; guard++)
                {
                    LoadRequest r = s_Requests.FirstOrDefault(x => x.op == null || (x.frame < Time.frameCount && x.op.allowSceneActivation));
                    if (r == null) break;
                    s_Requests.Remove(r);
                    DoLoad(r.buildIndex, r.mode);
                    if (r.op != null) r.op.Done();
                }
                // Waiting async loads report 0.9 from their first check on, where Unity's progress
                // climbs toward 0.9 while the scene loads.
                foreach (LoadRequest r in s_Requests) if (r.op != null) r.op.progress = 0.9f;
            }
            finally { s_Busy = false; }
        }

        static void DoLoad(int buildIndex, LoadSceneMode mode)
        {
            string name = s_BuildNames[buildIndex];
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in s_Scenes.ToArray()) Unload(new Scene(old.handle));
            var d = new SceneData { handle = s_NextHandle++, name = name };
            s_Scenes.Add(d);
            int prevLoading = s_Loading;
            s_Loading = d.handle;
            EngineHost.BeginDefer();   // Awake/OnEnable run once the whole scene is built, as in Unity
            try
            {
                Action build = s_Build[name];
                if (build != null) build();
            }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                s_Loading = prevLoading;
                d.isLoaded = true;
                if (mode == LoadSceneMode.Single || Get(s_Active) == null) { SetActiveScene(new Scene(d.handle)); Time.s_LevelLoadTime = Time.time; }
                EngineHost.EndDefer();
            }
            EngineHost.Raise(sceneLoaded, new Scene(d.handle), mode);
            // the legacy message OnLevelWasLoaded(int level) goes to every active behaviour
            foreach (GameObject g in EngineHost.Objects.Where(o => o.activeInHierarchy).ToList())
                g.SendMessage("OnLevelWasLoaded", buildIndex, SendMessageOptions.DontRequireReceiver);
        }

        static bool Unload(Scene scene)
        {
            SceneData d = Get(scene.handle);
            if (d == null || d == s_DontDestroy) return false;
            foreach (GameObject g in scene.GetRootGameObjects()) EngineHost.DestroyNow(g);
            d.isLoaded = false;
            s_Scenes.Remove(d);
            if (s_Active == d.handle) s_Active = 0;
            EngineHost.Raise(sceneUnloaded, scene);
            return true;
        }
    }
}
