// Stand-in for Unity's engine: EngineHost, the host-facing player loop (stand-in only, not Unity API).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Seconds of game time per frame (times Time.timeScale).</summary>
        public static float FrameStep = 0.02f;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;
        /// <summary>The live GameObjects (not destroyed, not prefab templates).</summary>
        public static IEnumerable<GameObject> Objects { get { return LiveObjects(); } }

        internal static bool s_InFrame;

        // As Unity's player does, an exception left unhandled on another thread (a socket callback) is logged and the game goes on.
        static EngineHost() { System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; }); }

        /// <summary>Scene table: `build` creates the scene's GameObjects; scenes get build indices in registration order.</summary>
        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }

        /// <summary>Builds a prefab template, as Resources does from a .prefab file: what `build` creates is never run by the loop and is copied by Instantiate.</summary>
        public static GameObject Template(Func<GameObject> build)
        {
            bool was = s_CreatingTemplate;
            s_CreatingTemplate = true;
            try { return build(); }
            finally { s_CreatingTemplate = was; }
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>One player-loop frame; `touches` (the host's input on the UI) run where the event system handles them, before Update.</summary>
        public static void Frame(Action touches = null)
        {
            s_InFrame = true;
            try
            {
                Time.Advance(FrameStep);
                RunStarts();
                RunPass("FixedUpdate");
                Rigidbody.Step();
                Physics.SendTriggerMessages();
                if (touches != null) touches();
                RunPass("Update");
                RunInvokes();
                RunCoroutines(false);
                Animator.Step();
                RunPass("LateUpdate");
                SceneManager.Tick();
                RunCoroutines(true);
                ProcessDestroyQueue();
            }
            finally { s_InFrame = false; }
            SceneManager.Tick();   // loads requested at the end of the frame
        }

        /// <summary>OnApplicationQuit to every live component, as when the player quits.</summary>
        public static void Quit()
        {
            foreach (Component c in s_Components.ToArray())
                if (Object.IsAlive(c) && !c.m_GameObject.m_IsTemplate) Call(c, "OnApplicationQuit");
            QuitRequested = true;
        }

        /// <summary>Destroys every object and forgets loaded scenes, time, invokes and coroutines (between tests). The scene table stays.</summary>
        public static void Reset()
        {
            s_DestroyQueue.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
            for (int round = 0; round < 4 && (s_Objects.Count > 0 || s_Assets.Count > 0); round++)
            {
                // OnDisable/OnDestroy run as when the objects go; what they create in there goes in the next round
                foreach (GameObject go in s_Objects.ToArray())
                    if (Object.IsAlive(go) && go.transform.m_Parent == null) DestroyNow(go);
                foreach (Object a in s_Assets.ToArray()) DestroyNow(a);
                s_Objects.RemoveAll(g => !Object.IsAlive(g));
            }
            s_Objects.Clear(); s_Components.Clear(); s_Assets.Clear();
            s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear(); s_Pending.Clear();
            s_DeferDepth = 0; s_CreatingTemplate = false; s_InFrame = false;
            QuitRequested = false;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Application.Reset();
            // other engine stand-ins keep static state too (Input, Random ...): each such type declares
            // a non-public `static void Reset()`, found here once by reflection (the game's own classes are left alone)
            if (s_StandInResets == null)
                s_StandInResets = typeof(EngineHost).Assembly.GetTypes()
                    .Where(t => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "AssetBundles") && t != typeof(EngineHost) && t != typeof(Time) && t != typeof(SceneManager) && t != typeof(Resources) && t != typeof(Application) && !t.ContainsGenericParameters)
                    .Select(t => t.GetMethod("Reset", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null))
                    .Where(m => m != null && m.ReturnType == typeof(void)).ToArray();
            foreach (MethodInfo m in s_StandInResets) Invoke(null, m, null);
        }
        static MethodInfo[] s_StandInResets;

        // ---------------------------------------------------------------- messages by reflection
        static readonly Dictionary<(Type, string, int), MethodInfo> s_MethodCache = new Dictionary<(Type, string, int), MethodInfo>();

        static bool IsCoreType(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)
                || t == typeof(ScriptableObject) || t == typeof(object);
        }

        /// <summary>Instance method by name and parameter count, private and inherited ones too (cached per type).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            MethodInfo found;
            lock (s_MethodCache)
                if (s_MethodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && !IsCoreType(t) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract && m.GetParameters().Length == paramCount) { found = m; break; }
            lock (s_MethodCache) s_MethodCache[key] = found;
            return found;
        }

        /// <summary>Calls a game method; an exception is printed as Debug.LogException does and the frame goes on.</summary>
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        /// <summary>Calls the parameterless message `name` if the object's type has it.</summary>
        internal static void Call(Object o, string name)
        {
            MethodInfo m = FindMethod(o.GetType(), name, 0);
            if (m == null) return;
            object r = Invoke(o, m, null);
            if (name == "Start" && r is System.Collections.IEnumerator e && o is MonoBehaviour mb && Object.IsAlive(mb))
                StartCoroutine(mb, e, null);
        }

        /// <summary>Raises an event; a handler's exception is printed and the other handlers still run.</summary>
        internal static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        internal static bool SendMessageTo(Component[] comps, string name, object value)
        {
            bool any = false;
            foreach (Component c in comps)
            {
                if (!Object.IsAlive(c) || !(c is MonoBehaviour)) continue;
                Type t = c.GetType();
                MethodInfo m = value != null ? FindMethod(t, name, 1) ?? FindMethod(t, name, 0) : FindMethod(t, name, 0) ?? FindMethod(t, name, 1);
                if (m == null) continue;
                any = true;
                Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            return any;
        }

        // ---------------------------------------------------------------- the loop
        static bool IsRunnable(Component c)
        {
            return Object.IsAlive(c) && c.m_Awoken && c.IsEnabledForLoop && c.m_GameObject.activeInHierarchy;
        }

        static void EnsureStarted(Component c)
        {
            if (c.m_Started) return;
            c.m_Started = true;
            Call(c, "Start");
        }

        static void RunStarts()
        {
            foreach (Component c in s_Components.ToArray())
                if (!c.m_Started && IsRunnable(c)) EnsureStarted(c);
        }

        static void RunPass(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!IsRunnable(c)) continue;
                MethodInfo m = FindMethod(c.GetType(), message, 0);
                if (m == null) continue;
                if (!c.m_Started) { EnsureStarted(c); if (!IsRunnable(c)) continue; }
                Invoke(c, m, null);
            }
        }

        // ---------------------------------------------------------------- Invoke / InvokeRepeating
        sealed class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float rate; }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float rate)
        {
            s_Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + Math.Max(0f, delay), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_Invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (!Object.IsAlive(e.target)) { s_Invokes.Remove(e); continue; }
                if (e.time > Time.time + 1e-5f || !e.target.gameObject.activeInHierarchy) continue;
                if (e.rate > 0f) e.time += e.rate; else s_Invokes.Remove(e);
                MethodInfo m = FindMethod(e.target.GetType(), e.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                else Invoke(e.target, m, null);
            }
        }
    }
}
