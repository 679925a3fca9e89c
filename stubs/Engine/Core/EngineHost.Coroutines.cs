// Stand-in for Unity's engine: coroutine scheduling behind MonoBehaviour.StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // A null routine is logged and gives null here, whereas Unity throws a
            // NullReferenceException.
            if (routine == null) { Debug.LogError("StartCoroutine: the routine is null"); return null; }
            if (!Object.IsAlive(owner) || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(c);
            Step(c);   // the first step runs at once, as in Unity
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && which(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        static void Step(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_LastStepFrame = Time.frameCount;
            c.m_Wait = null;
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.m_Done) return;                     // stopped from inside
            if (!more) { Finish(c); return; }
            object y = c.m_Routine.Current;
            if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
            else if (y is CustomYieldInstruction cy) { try { bool unused = cy.keepWaiting; } catch (Exception e) { Debug.LogException(e); } }
            else if (y is IEnumerator nested && Object.IsAlive(c.m_Owner) && c.m_Owner.m_GameObject.activeInHierarchy)
                y = StartCoroutine(c.m_Owner, nested, null);      // a nested routine runs as its own coroutine; this one waits for it
            c.m_Wait = y;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.m_Wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || c.m_LastStepFrame == Time.frameCount) return false;
            if (y == null) return true;
            if (y is WaitForSeconds) return Time.time + 1e-5f >= c.m_WaitUntil;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is Coroutine co) return co.m_Done;
            if (y is AsyncOperation op) return op.isDone;
            PropertyInfo done = IsDoneProperty(y.GetType());
            if (done != null) return (bool)done.GetValue(y);   // other operations (web, bundles): wait while !isDone
            return true;   // anything else waits one frame
        }

        static readonly Dictionary<Type, PropertyInfo> s_IsDone = new Dictionary<Type, PropertyInfo>();
        static PropertyInfo IsDoneProperty(Type t)
        {
            PropertyInfo p;
            if (!s_IsDone.TryGetValue(t, out p))
            {
                p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                if (p != null && (p.PropertyType != typeof(bool) || p.GetIndexParameters().Length > 0)) p = null;
                s_IsDone[t] = p;
            }
            return p;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (!Object.IsAlive(c.m_Owner) || !c.m_Owner.m_GameObject.activeInHierarchy) { Finish(c); continue; }
                bool ready;
                try { ready = Ready(c, endOfFrame); }
                catch (Exception e) { Debug.LogException(e); Finish(c); continue; }
                if (ready) Step(c);
            }
        }
    }
}
