// Stand-in for Unity's engine: AssetBundle, AssetBundleRequest, AssetBundleManifest and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // A bundle here is a plain UTF-8 text file, one entry a line ("kind value ..."; blank lines and '#' lines skipped):
    //   asset <assetName>                                 an asset the bundle holds (loaded as a blank object of the asked type)
    //   scene <scenePath>                                 a scene the bundle holds
    //   manifest <bundleName> <hash> [<dependency> ...]  the bundle holds the AssetBundleManifest, one line per bundle
    public class AssetBundle : Object
    {
        readonly List<string[]> m_Entries = new List<string[]>();

        internal static AssetBundle FromBytes(byte[] data, string name)
        {
            var b = new AssetBundle();
            b.name = name ?? "";
            foreach (string raw in Encoding.UTF8.GetString(data ?? new byte[0]).Split('\n'))
            {
                string line = raw.Trim().TrimStart('\uFEFF');
                if (line.Length == 0 || line[0] == '#') continue;
                b.m_Entries.Add(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return b;
        }

        IEnumerable<string[]> Entries(string kind)
        {
            foreach (string[] e in m_Entries)
                if (e.Length > 1 && string.Equals(e[0], kind, StringComparison.OrdinalIgnoreCase)) yield return e;
        }

        Object LoadAsset(string name, Type type)
        {
            if (type == typeof(AssetBundleManifest) || string.Equals(name, "assetbundlemanifest", StringComparison.OrdinalIgnoreCase))
            {
                var m = new AssetBundleManifest { name = "AssetBundleManifest" };
                foreach (string[] e in Entries("manifest")) m.m_Bundles.Add(e);
                return m.m_Bundles.Count > 0 && type.IsAssignableFrom(typeof(AssetBundleManifest)) ? m : null;
            }
            foreach (string[] e in Entries("asset"))
            {
                if (!string.Equals(e[1], name, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(Path.GetFileNameWithoutExtension(e[1]), name, StringComparison.OrdinalIgnoreCase)) continue;
                Object o = type == typeof(GameObject) ? new GameObject(name)
                    : !type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null
                        ? (Object)Activator.CreateInstance(type) : null;
                if (o != null) o.name = name;
                return o;
            }
            return null;
        }

        /// <summary>Loads at once; the request reports done.</summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { asset = LoadAsset(name, type) };
            r.Finish();
            return r;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        internal void Finish() { SetDone(); }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly List<string[]> m_Bundles = new List<string[]>();   // manifest lines: kind, name, hash, deps...
    }

    public static class Caching
    {
        internal static string Folder { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }

        public static bool ready { get { return true; } }

        /// <summary>Deletes every bundle that WWW.LoadFromCacheOrDownload kept.</summary>
        public static bool CleanCache()
        {
            try { if (Directory.Exists(Folder)) Directory.Delete(Folder, true); return true; }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }
    }
}
