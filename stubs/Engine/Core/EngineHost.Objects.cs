// Stand-in for Unity's engine: the object registry, activation, Destroy and Instantiate behind Object/GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();      // live GameObjects (creation order)
        static readonly List<Component> s_Components = new List<Component>();    // their components (creation order)
        static readonly List<Object> s_Assets = new List<Object>();              // live ScriptableObjects and other non-scene objects
        internal static bool s_CreatingTemplate;                                  // Resources is building a prefab template

        internal static void Register(GameObject go)
        {
            if (go.m_IsTemplate) return;
            s_Objects.Add(go);
            s_Components.Add(go.m_Transform);
            Activate(go.m_Transform);
        }
        internal static void RegisterAsset(Object o) { s_Assets.Add(o); }

        internal static GameObject[] LiveObjects() { return s_Objects.Where(Object.IsAlive).ToArray(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                foreach (GameObject go in LiveObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(go)) yield return go;
                    foreach (Component c in go.m_Components.ToArray())
                        if (type.IsInstanceOfType(c)) yield return c;
                }
            }
            else
            {
                foreach (Object a in s_Assets.ToArray())
                    if (Object.IsAlive(a) && type.IsInstanceOfType(a)) yield return a;
            }
        }

        // ---------------------------------------------------------------- activation (Awake / OnEnable / OnDisable)
        static int s_DeferDepth;                                   // >0: Awake/OnEnable wait (scene build, Instantiate)
        static readonly List<Component> s_Pending = new List<Component>();

        internal static void BeginDefer() { s_DeferDepth++; }
        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            s_DeferDepth = 0;
            while (s_Pending.Count > 0)
            {
                Component[] batch = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (Component c in batch) ActivateNow(c);
            }
        }

        static void Activate(Component c)
        {
            if (s_DeferDepth > 0) s_Pending.Add(c); else ActivateNow(c);
        }

        static void ActivateNow(Component c)
        {
            if (!Object.IsAlive(c) || !c.m_GameObject.activeInHierarchy) return;
            if (!c.m_Awoken) { c.m_Awoken = true; Call(c, "Awake"); }
            if (Object.IsAlive(c) && c.m_GameObject.activeInHierarchy && c.IsEnabledForLoop && !c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (c.m_OnEnableCalled) { c.m_OnEnableCalled = false; Call(c, "OnDisable"); }
            if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            List<Transform> affected = go.m_Transform.SelfAndDescendants(t => t.m_GameObject.m_ActiveSelf || t.m_GameObject == go).ToList();
            foreach (Transform t in affected)
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                {
                    if (nowActive) Activate(c); else Deactivate(c);
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!Object.IsAlive(b) || b.m_GameObject == null) return;
            if (b.m_Enabled)
            {
                if (b.m_Awoken && !b.m_OnEnableCalled && b.m_GameObject.activeInHierarchy) { b.m_OnEnableCalled = true; Call(b, "OnEnable"); }
            }
            else if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Call(b, "OnDisable"); }
        }

        // ---------------------------------------------------------------- AddComponent
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!Object.IsAlive(go)) { Debug.LogError("AddComponent on a destroyed GameObject"); return null; }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(go, type);
            AddRequiredComponents(go, type);
            Component c;
            try { c = (Component)Object.Create(type); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (!go.m_IsTemplate) { s_Components.Add(c); Activate(c); }
            return c;
        }

        // [RequireComponent(typeof(X))]: X is added first when missing, as in Unity
        static void AddRequiredComponents(GameObject go, Type type)
        {
            foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(a.m_Type0) == null && !a.m_Type0.IsAbstract) AddComponent(go, a.m_Type0);
        }

        // AddComponent<RectTransform>() replaces the plain Transform, keeping hierarchy and local values
        static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform;
            if (type.IsInstanceOfType(old)) return old;
            Transform nt = Transform.CreateFor(go, type);
            nt.m_LocalPosition = old.m_LocalPosition; nt.m_LocalRotation = old.m_LocalRotation; nt.m_LocalScale = old.m_LocalScale;
            nt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = nt;
            foreach (Transform ch in old.m_Children) { ch.m_Parent = nt; nt.m_Children.Add(ch); }
            old.m_Children.Clear();
            go.m_Components[go.m_Components.IndexOf(old)] = nt;
            go.m_Transform = nt;
            old.m_Destroyed = true;
            if (!go.m_IsTemplate)
            {
                int i = s_Components.IndexOf(old);
                if (i >= 0) s_Components[i] = nt; else s_Components.Add(nt);
                Activate(nt);
            }
            return nt;
        }

        // ---------------------------------------------------------------- Destroy
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();

        internal static void ScheduleDestroy(Object obj, float due) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, due)); }

        static void ProcessDestroyQueue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = s_DestroyQueue.Where(p => p.Value <= Time.time + 1e-5f).ToList();
                if (due.Count == 0) return;
                s_DestroyQueue.RemoveAll(p => p.Value <= Time.time + 1e-5f);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.IsAlive(o)) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Component c)
            {
                // A Transform passed to Destroy takes its whole GameObject and children with it in
                // this stub, unlike Unity, which refuses to destroy a Transform and logs an error
                // instead.
                if (c is Transform) { DestroyGameObject(c.m_GameObject); return; }
                if (c.m_OnEnableCalled) { c.m_OnEnableCalled = false; Call(c, "OnDisable"); }
                if (c.m_Awoken) Call(c, "OnDestroy");
                Forget(c);
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                if (o is ScriptableObject) { Call(o, "OnDisable"); Call(o, "OnDestroy"); }
                o.m_Destroyed = true;
                s_Assets.Remove(o);
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (!Object.IsAlive(go)) return;
            List<GameObject> all = go.m_Transform.SelfAndDescendants().Select(t => t.m_GameObject).ToList();
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_OnEnableCalled) { c.m_OnEnableCalled = false; Call(c, "OnDisable"); }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed) { c.m_Awoken = false; Call(c, "OnDestroy"); }
            Transform t0 = go.m_Transform;
            if (t0.m_Parent != null) { t0.m_Parent.m_Children.Remove(t0); }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components) Forget(c);
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            s_Components.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); }
        }

        // ---------------------------------------------------------------- Instantiate
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                // ScriptableObject, TextAsset, ... : a new instance with the fields copied
                Object copy = Object.Create(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), true);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) RegisterAsset(copy);
                return copy;
            }

            bool wasTemplate = s_CreatingTemplate;
            s_CreatingTemplate = false;
            BeginDefer();
            try
            {
                var map = new Dictionary<Object, Object>();
                GameObject root = CloneHierarchy(srcGo, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map, IsEngineType(sc.GetType()));
                    else if (pair.Key is Transform st) CopyFields(st, pair.Value, map, true);
                root.name = srcGo.name + "(Clone)";
                Transform rt = root.m_Transform;
                if (position.HasValue)
                {
                    if (parent != null) rt.SetParent(parent, false);
                    rt.position = position.Value;
                    rt.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    if (worldSpace) { rt.m_LocalPosition = srcGo.m_Transform.position; rt.m_LocalRotation = srcGo.m_Transform.rotation; }
                    rt.SetParent(parent, worldSpace);
                }
                else if (srcGo.m_Transform.m_Parent != null)
                {
                    rt.m_LocalPosition = srcGo.m_Transform.position; rt.m_LocalRotation = srcGo.m_Transform.rotation;
                }
                return map[original];
            }
            finally
            {
                s_CreatingTemplate = wasTemplate;
                EndDefer();
            }
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            if (src.m_Transform.GetType() != typeof(Transform)) ReplaceTransform(go, src.m_Transform.GetType());
            Transform t = go.m_Transform, st = src.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || !Object.IsAlive(c)) continue;
                Component nc;
                try { nc = (Component)Object.Create(c.GetType()); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); continue; }
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
                if (nc is Behaviour nb) nb.m_Enabled = ((Behaviour)c).m_Enabled;
                s_Components.Add(nc);
                Activate(nc);
            }
            foreach (Transform ch in src.m_Transform.m_Children)
            {
                GameObject cc = CloneHierarchy(ch.m_GameObject, map);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns.StartsWith("UnityStandardAssets");
        }

        static bool IsCopyStop(Type t) { return IsCoreType(t) || t == typeof(Transform) || t == typeof(GameObject); }

        // Copies the fields Unity would serialize (public or [SerializeField], not [NonSerialized]); engine stand-in
        // types keep all their state. References into the copied hierarchy point to the copies.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool allFields, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && !IsCopyStop(t); t = t.BaseType)
            {
                bool engine = allFields || IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && (f.IsNotSerialized || !(f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name.StartsWith("SerializeField")))))
                        continue;
                    object v = f.GetValue(src);
                    bool ok;
                    object nv = CopyValue(v, f.FieldType, map, engine, depth, out ok);
                    if (ok) f.SetValue(dst, nv);
                }
            }
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, bool engine, int depth, out bool ok)
        {
            ok = true;
            if (v == null) return null;
            if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Type) return v;
            if (depth > 8) { ok = false; return null; }
            if (v is Array a && a.Rank == 1)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { bool eok; object e = CopyValue(a.GetValue(i), t.GetElementType(), map, engine, depth + 1, out eok); if (eok) na.SetValue(e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) { bool eok; object ne = CopyValue(e, t.GetGenericArguments()[0], map, engine, depth + 1, out eok); nl.Add(eok ? ne : null); }
                return nl;
            }
            if (engine) return v;                                   // engine state: shared as is
            // serialized data classes are copied deeply: [Serializable] game classes and engine data (UnityEvent, AnimationCurve ...)
            bool engineClass = IsEngineType(t);
            bool serializable = t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !(t.Namespace ?? "").StartsWith("System");
            if ((engineClass || serializable) && t.IsClass && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, copy, map, engineClass, depth + 1);
                return copy;
            }
            ok = false;                                             // not serialized by Unity: the copy keeps its own initial value
            return null;
        }
    }
}
