/*
 * Static helpers for the banner cache's disk work: listing cached files by pattern, saving a
 * Texture2D as PNG, reading a PNG back into a texture or sprite, and creating a directory on
 * demand.
 */
using UnityEngine;
using System.IO;
using System;

public static class FilesIOExtensions
{

    public const string PNG_KEY = ".png";
    public const string RIGHT_SLASH = "/";
    public const char ASTERISK_SYMBOL = '*';

    public static string[] GetCachedFilesNames(string directory, string searchPattern)
    {
        // A missing directory yields an empty array rather than an exception. Names come back
        // without folder or extension, so "/x/abc.png" becomes "abc".
        string[] dirFound = !Directory.Exists(directory) ? new string[0] : Directory.GetFiles(directory, searchPattern);

        string[] result = new string[dirFound.Length];
        for (int i = 0; i != dirFound.Length; i++)
        {
            result[i] = Path.GetFileNameWithoutExtension(dirFound[i]);
        }
        return result;
    }

    public static void WriteTexture2DToPng(string filename, Texture2D img)
    {
        byte[] _bytes;
        _bytes = img.EncodeToPNG();

        File.WriteAllBytes(filename, _bytes);
    }

    public static Texture2D ReadTexture2D(string path, string imageID, int width, int height)
    {
        byte[] bytes = File.ReadAllBytes(path);
        // Texture2D.LoadImage resizes the texture to the image's own size, so width and height
        // only set the starting size.
        Texture2D texture = new Texture2D(width, height);
        texture.LoadImage(bytes);
        return texture;
    }

    /// <summary>
    /// Any exception while reading, such as a missing file, is logged and turned into false with a
    /// null sprite. The sprite's pivot is its center.
    /// </summary>
    public static bool ReadSprite(string path, string imageID, int width, int height, out Sprite sprite)
    {
        try
        {
            Texture2D texture = ReadTexture2D(path, imageID, width, height);
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            return true;
        }
        catch(Exception e)
        {
            Debug.Log("Failed to load sprite : " + e);
            sprite = null;
            return false;
        }
    }

    public static void CreateDirectoryIfNotExists(string dirPath)
    {
        DirectoryInfo dir = new DirectoryInfo(dirPath);
        
        if (!dir.Exists)
            dir.Create();
    }
}
