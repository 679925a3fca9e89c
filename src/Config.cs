using System;

namespace GALMEZA.Patterns
{
    /// <summary>
    /// The content config of the content server: the data files to download (server path -> save name),
    /// the content version, the asset bundle manifest and the bundles loaded at start.
    /// </summary>
    [Serializable]
    public class Config
    {
        public int version;
        public Pair[] configs;
        public string manifest;
        public string[] baseBundles;
    }
}
