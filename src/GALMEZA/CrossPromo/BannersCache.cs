/*
 * Keeps banner images as PNG files under persistentDataPath + "/Promo/banners", one file per
 * banner ID, and pairs each file with its width and height stored through CachedTexturesData.
 * CacheImage, IsImageCached and RemoveImageFromCache all build the same path, so an ID always maps
 * to one file, which GetSprite reads back as a Sprite.
 */
using UnityEngine;
using System.IO;

namespace GALMEZA.CrossPromo
{
    public static class BannersCache
    {
        public const string BANNERS_CACHE_DATA_SAVE_KEY = "BannersCacheData";
        public const string BANNERS_FALDER = "/Promo/banners";

        const string CACHING_FILE_FORMAT = ".png";

        public static string GetDirectory()
        {
            return Application.persistentDataPath + BANNERS_FALDER;
        }

        public static string GetFullPath(string imageID, string formatKey)
        {
            // For ID "summer" and ".png" this gives persistentDataPath +
            // "/Promo/banners/summer.png".
            return Application.persistentDataPath + BANNERS_FALDER + "/" + imageID + formatKey;
        }

        public static void CacheImage(string imageID, Texture2D img)
        {
            // The folder is created first because the PNG write needs it to exist.
            FilesIOExtensions.CreateDirectoryIfNotExists(GetDirectory());
            FilesIOExtensions.WriteTexture2DToPng(GetFullPath(imageID, CACHING_FILE_FORMAT), img);
            CachedTexturesData.UpdateTextureData(imageID, img);
        }

        public static bool IsImageCached(string imageID)
        {
            return File.Exists(GetFullPath(imageID, CACHING_FILE_FORMAT));
        }

        public static void RemoveImageFromCache(string imageID)
        {
            File.Delete(GetFullPath(imageID, CACHING_FILE_FORMAT));
            CachedTexturesData.RemoveTextureData(imageID);
        }

        public static string[] GetCachedFilesNames()
        {
            return FilesIOExtensions.GetCachedFilesNames(GetDirectory(), '*' + CACHING_FILE_FORMAT);
        }

        public static bool GetSprite(string imageID, out Sprite sprite)
        {
            // With no stored size, the TextureData defaults of 1280 by 720 are used as the
            // starting texture size.
            return GetSprite(imageID, CachedTexturesData.GetTextureData(imageID), out sprite);
        }

        public static bool GetSprite(string imageID, TextureData textureData, out Sprite sprite)
        {
            return GetSprite(imageID, textureData.Width, textureData.Height, out sprite);
        }

        public static bool GetSprite(string imageID, int width, int height, out Sprite sprite)
        {
            return FilesIOExtensions.ReadSprite(GetFullPath(imageID, CACHING_FILE_FORMAT), imageID, width, height, out sprite);
        }
    }
}
