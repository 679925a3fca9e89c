// Stand-in for Unity's engine: PlayerPrefs, kept in <persistentDataPath>/playerprefs.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";
        private static readonly object Sync = new object();
        // key -> int, float or string (one type per key, as in Unity)
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        private static string loadedFrom;

        public static bool HasKey(string key) { lock (Sync) { Load(); return Values.ContainsKey(key); } }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v = Get(key);
            return v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v = Get(key);
            return v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v = Get(key);
            return v is string ? (string)v : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            lock (Sync) { Load(); if (Values.Remove(key)) Write(); }
        }

        public static void DeleteAll()
        {
            lock (Sync) { Load(); Values.Clear(); Write(); }
        }

        public static void Save() { lock (Sync) { Load(); Write(); } }

        /// <summary>
        /// Every SetInt, SetFloat, SetString, DeleteKey and DeleteAll rewrites the whole file at
        /// once, so Save only rewrites what is already stored, while Unity keeps changes in memory
        /// until Save or the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (Sync) { Load(); Values[key] = value; Write(); }
        }

        private static object Get(string key)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (Sync)
            {
                Load();
                object v;
                return Values.TryGetValue(key, out v) ? v : null;
            }
        }

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        // Reads the file the first time and again whenever persistentDataPath points elsewhere.
        private static void Load()
        {
            string path = FilePath;
            if (path == loadedFrom) return;
            loadedFrom = path;
            Values.Clear();
            if (!File.Exists(path)) return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path, Encoding.UTF8)))
                {
                    foreach (JsonProperty group in doc.RootElement.EnumerateObject())
                    {
                        foreach (JsonProperty p in group.Value.EnumerateObject())
                        {
                            switch (group.Name)
                            {
                                case "int": Values[p.Name] = p.Value.GetInt32(); break;
                                case "float":
                                    Values[p.Name] = p.Value.ValueKind == JsonValueKind.String
                                        ? float.Parse(p.Value.GetString(), CultureInfo.InvariantCulture) : p.Value.GetSingle();
                                    break;
                                case "string": Values[p.Name] = p.Value.GetString(); break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PlayerPrefs: cannot read " + path + ": " + e.Message);
                Values.Clear();
            }
        }

        private static void Write()
        {
            string path = loadedFrom;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    w.WriteStartObject();
                    WriteGroup(w, "int", typeof(int));
                    WriteGroup(w, "float", typeof(float));
                    WriteGroup(w, "string", typeof(string));
                    w.WriteEndObject();
                }
                string tmp = path + ".tmp";
                File.WriteAllBytes(tmp, ms.ToArray());
                File.Move(tmp, path, true);
            }
        }

        private static void WriteGroup(Utf8JsonWriter w, string name, Type type)
        {
            w.WriteStartObject(name);
            foreach (KeyValuePair<string, object> kv in Values)
            {
                if (kv.Value.GetType() != type) continue;
                if (kv.Value is int) w.WriteNumber(kv.Key, (int)kv.Value);
                else if (kv.Value is float)
                {
                    float f = (float)kv.Value;
                    if (float.IsFinite(f)) w.WriteNumber(kv.Key, f);
                    else w.WriteString(kv.Key, f.ToString(CultureInfo.InvariantCulture)); // NaN, Infinity
                }
                else w.WriteString(kv.Key, (string)kv.Value);
            }
            w.WriteEndObject();
        }
    }
}
