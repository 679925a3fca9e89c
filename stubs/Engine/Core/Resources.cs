// Stand-in for Unity's engine: Resources (text assets and prefab lists from <AppContext.BaseDirectory>/Resources, art as blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            string key = type.FullName + "|" + path.ToLowerInvariant();
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && Object.IsAlive(cached)) return cached;
            Object asset = LoadUncached(path, type);
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            string dir = Path.Combine(Root, path);
            var result = new List<T>();
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    string stem = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    // For a placeholder type each file in the folder yields a blank object named
                    // after it, whatever the file holds, where Unity returns only the assets of
                    // type T.
                    T a = Load(stem, typeof(T)) as T;
                    if (a != null && !result.Contains(a)) result.Add(a);
                }
            }
            else if (IsPlaceholderType(typeof(T)) && FindFile(path, false) != null)
            {
                // a sheet (e.g. a sprite atlas): the text file lists the names of its parts, one per line
                foreach (string line in File.ReadAllLines(FindFile(path, false)).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
                    result.Add((T)Placeholder(typeof(T), line));
            }
            else
            {
                // For a placeholder type this yields one blank object even when nothing exists at
                // the path, where Unity's LoadAll gives an empty array.
                T a = Load(path, typeof(T)) as T;
                if (a != null) result.Add(a);
            }
            return result.ToArray();
        }

        static Object LoadUncached(string path, Type type)
        {
            string stem = path.Contains('/') ? path.Substring(path.LastIndexOf('/') + 1) : path;
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                string prefab = FindFile(path, true);
                if (prefab != null) return LoadPrefab(prefab, stem);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path, false);
                if (file != null) return new TextAsset(File.ReadAllBytes(file), stem);
            }
            if (IsPlaceholderType(type)) return Placeholder(type, stem);   // art is never shipped: a blank object with the name
            return null;
        }

        static bool IsPlaceholderType(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Object)
                && type != typeof(GameObject) && type != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(type);
        }

        /// <summary>
        /// Any type that passes IsPlaceholderType gets a fresh blank object named after the path's
        /// last part even when no file exists, so Load never gives null for it, unlike Unity, which
        /// gives null for a missing asset.
        /// </summary>
        static Object Placeholder(Type type, string name)
        {
            Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Object.Create(type);
            o.name = name;
            return o;
        }

        // the file whose name without extension matches (case-insensitive, as on a device); prefab: only `.prefab`
        static string FindFile(string path, bool prefab)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Path.GetExtension(f), ".prefab", StringComparison.OrdinalIgnoreCase) == prefab
                && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase));
        }

        // a prefab is a text file listing its component types, one per line; loaded as an inactive template. A line may
        // name a child path first ("Walls/North: BoxCollider", created on demand) and end with the component's serialized
        // values as a JSON object (engine components: their settings). In it a reference to an object of the prefab is
        // its path ("." the root; the component of the field's type, added if absent); an asset (clip, material, ...)
        // is its Resources path. Serialized arrays and lists left out are empty, never null, as in a loaded prefab.
        static GameObject LoadPrefab(string file, string name)
        {
            bool was = EngineHost.s_CreatingTemplate;
            EngineHost.s_CreatingTemplate = true;
            try
            {
                var go = new GameObject(name);
                foreach (string line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
                {
                    int brace = line.IndexOf('{'), colon = line.IndexOf(':');
                    string head = brace < 0 ? line : line.Substring(0, brace).Trim();
                    if (brace >= 0 && colon > brace) colon = -1;
                    GameObject owner = colon < 0 ? go : PrefabChild(go, head.Substring(0, colon).Trim());
                    head = colon < 0 ? head : head.Substring(colon + 1).Trim();
                    Type t = FindType(head);
                    if (t == null) { Debug.LogWarning("Prefab '" + name + "': component type '" + head + "' not found"); continue; }
                    Component c = owner.GetComponent(t) ?? owner.AddComponent(t);
                    if (brace >= 0) PrefabValues(go, c, Newtonsoft.Json.Linq.JObject.Parse(line.Substring(brace)));
                }
                foreach (Component c in go.GetComponentsInChildren<Component>(true)) EmptyArrays(c);
                return go;
            }
            finally { EngineHost.s_CreatingTemplate = was; }
        }

        // as Unity deserializes a prefab: its components' serialized arrays and lists are empty, never null
        static void EmptyArrays(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && f.GetValue(c) == null
                        && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                        f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        static GameObject PrefabChild(GameObject root, string path)
        {
            Transform t = root.transform;
            foreach (string part in path.Split('/').Where(p => p.Length > 0 && p != "."))
            {
                Transform next = t.Cast<Transform>().FirstOrDefault(c => c.name == part);
                if (next == null) { next = new GameObject(part).transform; next.SetParent(t, false); }
                t = next;
            }
            return t.gameObject;
        }

        static void PrefabValues(GameObject root, Component c, Newtonsoft.Json.Linq.JObject values)
        {
            foreach (var p in values.Properties().ToArray())
            {
                var f = c.GetType().GetField(p.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                Type ft = f == null ? null : f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
                if (ft == null || !typeof(Object).IsAssignableFrom(ft)) continue;
                Func<string, object> resolve = s => ft == typeof(GameObject) ? PrefabChild(root, s)
                    : typeof(Component).IsAssignableFrom(ft) ? (object)(PrefabChild(root, s).GetComponent(ft) ?? PrefabChild(root, s).AddComponent(ft)) : Load(s, ft);
                if (p.Value.Type != Newtonsoft.Json.Linq.JTokenType.Array) f.SetValue(c, resolve((string)p.Value));
                else
                {
                    object[] refs = p.Value.Select(v => resolve((string)v)).ToArray();
                    var list = (System.Collections.IList)(f.FieldType.IsArray ? Array.CreateInstance(ft, refs.Length) : Activator.CreateInstance(f.FieldType));
                    for (int i = 0; i < refs.Length; i++) if (f.FieldType.IsArray) list[i] = refs[i]; else list.Add(refs[i]);
                    f.SetValue(c, list);
                }
                p.Remove();
            }
            if (!(c.GetType().Namespace ?? "").StartsWith("UnityEngine")) { JsonUtility.FromJsonOverwrite(values.ToString(), c); return; }
            foreach (var p in values.Properties())
            {
                var prop = c.GetType().GetProperty(p.Name);
                if (prop == null || !prop.CanWrite) Debug.LogWarning("Prefab: " + c.GetType().Name + " has no setting '" + p.Name + "'");
                else prop.SetValue(c, p.Value.ToObject(prop.PropertyType));
            }
        }

        internal static Type FindType(string name)
        {
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            Type[] all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .Where(x => typeof(Component).IsAssignableFrom(x)).ToArray();
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
            s_Types[name] = t;
            return t;
        }

        internal static void Reset() { s_Cache.Clear(); }
    }
}
