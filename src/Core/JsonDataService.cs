/*
 * Loads a JSON config into a T. The text comes either from a Resources TextAsset under "Configs/"
 * or from a file in Application.persistentDataPath, and the source is fixed per instance at
 * construction. GetData reads the text through GetAsset and hands it to OnTextAssetLoaded, which
 * uses Newtonsoft deserialization by default and which subclasses can override to parse
 * differently.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Json service, to load data
    /// </summary>
    public class JsonDataService<T> : IDataService<T>
	{
        private bool _loadFromResources = true;

        private const string DEFAULT_PATH = "Configs/";

		protected string _configName;

        /// <summary>
        /// Defaults to the Resources source.
        /// </summary>
        public JsonDataService(string fileName) : this(fileName, true)
        {

        }

        public JsonDataService(string fileName, bool loadFromResources)
        {
            this._configName = fileName;
            this._loadFromResources = loadFromResources;
        }

		/// <summary>
		/// Returns null when the asset or file is absent. Resources names carry no extension, so
		/// "banners" loads "Configs/banners".
		/// </summary>
		string GetAsset()
		{
            string txt = null;

            if (_loadFromResources)
            {
                TextAsset asset = Resources.Load<TextAsset>(DEFAULT_PATH + _configName);
                txt = asset != null ? asset.text : null;
            }
            else
            {
                string filePath = Application.persistentDataPath + "/" + _configName;
                if (File.Exists(filePath))
                {
                    using (StreamReader sr = new StreamReader(filePath))
                    {
                        txt = sr.ReadToEnd();
                    }
                }
            }

            return txt;
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <returns>The data.</returns>
		public T GetData()
		{
            string txt = GetAsset();

			// Missing and empty text are treated alike: an error is logged and default(T) is
			// returned, which is null for reference types.
			if (string.IsNullOrEmpty (txt)) {
				Debug.LogError ("can't find res: " + _configName);
				return default(T);
			}

            return OnTextAssetLoaded(txt);
		}	
		
		protected virtual T OnTextAssetLoaded(string txt)
		{
            return JsonConvert.DeserializeObject<T>(txt);
		}

	}
}
