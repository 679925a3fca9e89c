// Stand-in for Unity's engine: UnityEngine.Object (identity, Unity null rules, Destroy, Instantiate, Find*).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_nextId;
        int m_InstanceID;
        string m_Name = "";
        internal bool m_Destroyed;

        public Object() { }

        public virtual string name { get { return m_Name ?? ""; } set { m_Name = value ?? ""; } }

        public int GetInstanceID()
        {
            // The ID is handed out on the first call, counting up from 1 across all objects, so
            // its value depends on the order of calls; a Unity object has its ID from creation.
            if (m_InstanceID == 0) m_InstanceID = System.Threading.Interlocked.Increment(ref s_nextId);
            return m_InstanceID;
        }

        // Unity null rules: a destroyed object compares equal to null and is false as a bool.
        // a new instance of an object type, also for types that have no parameterless constructor
        // (one whose parameters all have defaults, e.g. `params int[]`, is called with them, so field initializers run)
        internal static Object Create(Type type)
        {
            bool hasDefault = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            if (hasDefault) return (Object)Activator.CreateInstance(type, true);
            var ctor = type.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional || p.IsDefined(typeof(ParamArrayAttribute), false)));
            if (ctor != null)
                return (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.IsOptional ? p.DefaultValue : Array.CreateInstance(p.ParameterType.GetElementType(), 0)).ToArray());
            return (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aRef = ReferenceEquals(a, null), bRef = ReferenceEquals(b, null);
            if (aRef && bRef) return true;
            if (bRef) return !IsAlive(a);
            if (aRef) return !IsAlive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return IsAlive(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
        public override int GetHashCode() { return GetInstanceID(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            EngineHost.ScheduleDestroy(obj, Time.time + Math.Max(0f, t));
        }
        public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsAlive(go)) return;
            go = go.transform.root.gameObject;
            go.m_Scene = SceneManagement.SceneManager.DontDestroyScene;
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original)
        {
            return EngineHost.Clone(original, null, false, null, null);
        }
        public static Object Instantiate(Object original, Transform parent)
        {
            return EngineHost.Clone(original, parent, false, null, null);
        }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return EngineHost.Clone(original, parent, instantiateInWorldSpace, null, null);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineHost.Clone(original, null, true, position, rotation);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return EngineHost.Clone(original, parent, true, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return EngineHost.FindObjects(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.FindObjects(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            // typed array, so that `as SomeType[]` works as in Unity
            List<Object> found = EngineHost.FindObjects(type).ToList();
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return arr as Object[] ?? found.ToArray();
        }
    }
}
