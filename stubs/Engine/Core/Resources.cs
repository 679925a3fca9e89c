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

        // a prefab is a text file listing its component types, one per line (a type may be followed by its serialized
        // field values as JSON, Unity's field rules); loaded as an inactive template whose references to its own parts are set
        static GameObject LoadPrefab(string file, string name)
        {
            bool was = EngineHost.s_CreatingTemplate;
            EngineHost.s_CreatingTemplate = true;
            try
            {
                var go = new GameObject(name);
                foreach (string line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
                {
                    int json = line.IndexOf('{');
                    Type t = FindType(json < 0 ? line : line.Substring(0, json).Trim());
                    if (t == null) Debug.LogWarning("Prefab '" + name + "': component type '" + line + "' not found");
                    else JsonUtility.FromJsonOverwrite(json < 0 ? null : line.Substring(json), go.AddComponent(t));
                }
                // empty serialized references to a part it holds (a component of that type, its transform) point at it
                foreach (Component c in go.GetComponents<Component>())
                    foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                        if (typeof(Component).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                            && f.GetValue(c) as Object == null && go.GetComponent(f.FieldType) != null)
                            f.SetValue(c, go.GetComponent(f.FieldType));
                return go;
            }
            finally { EngineHost.s_CreatingTemplate = was; }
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
