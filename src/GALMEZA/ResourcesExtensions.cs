/*
 * Loads a Resources TextAsset at a path and deserializes its JSON into T, returning default(T)
 * when the asset is absent.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace GALMEZA
{
    public static class ResourcesExtensions
    {
        public static T GetData<T>(string path)
        {
            var textData = Resources.Load<TextAsset>(path);
            return textData != null ?  JsonConvert.DeserializeObject<T>(textData.text): default(T);
        }
    }
}
