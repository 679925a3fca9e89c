/*
 * Persists each cached banner's width and height in PlayerPrefs as JSON, under the key
 * "BannersCacheData" followed by the image ID.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace GALMEZA.CrossPromo
{
    public static class CachedTexturesData
    {
        public const string BANNERS_CACHE_DATA_SAVE_KEY = "BannersCacheData";

        /// <summary>
        /// ID "summer" gives the key "BannersCacheDatasummer".
        /// </summary>
        static string GetDataKey(string imageID) { return BANNERS_CACHE_DATA_SAVE_KEY + imageID; }

        private static void RemovePlayerPrefsKey(string key)
        {
            if (PlayerPrefs.HasKey(key))
                PlayerPrefs.DeleteKey(key);
        }

        /// <summary>
        /// Overwrites any earlier entry for the same ID with the image's current size.
        /// </summary>
        public static void UpdateTextureData(string imageID, Texture2D img)
        {
            TextureData textureData = new TextureData { Width = img.width, Height = img.height };
            PlayerPrefs.SetString(GetDataKey(imageID), TextureDataToJson(textureData));
        }

        public static TextureData GetTextureData(string imageID)
        {
            string key = GetDataKey(imageID);
            // An ID that was never stored yields a fresh TextureData of 1280 by 720 rather than
            // null.
            if (PlayerPrefs.HasKey(key))
                return TextureDataFromJson(PlayerPrefs.GetString(key));
            else
                return new TextureData();
        }

        /// <summary>
        /// Called by BannersCache when the PNG is deleted, so no size entry outlives its image.
        /// </summary>
        public static void RemoveTextureData(string imageID)
        {
            RemovePlayerPrefsKey(GetDataKey(imageID));
        }


        static string TextureDataToJson(TextureData data)
        {
            return JsonConvert.SerializeObject(data);
        }

        static TextureData TextureDataFromJson(string data)
        {
            return JsonConvert.DeserializeObject<TextureData>(data);
        }
    }
}
