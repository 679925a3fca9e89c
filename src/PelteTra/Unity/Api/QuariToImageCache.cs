/*
 * Caches banner images as JPG files under the persistent data folder and keeps an XML index of key
 * and path pairs. ImageCacheCollection reads, writes and creates that index file, creating its
 * folder on first load. QuariToImageCache saves an image by encoding it and appending an index
 * entry. It loads an image by reading the file straight from its path, so LoadCachedImage does not
 * consult the index; only GetCache reads it. Saving and loading touch only paths that resolve
 * inside the banners folder.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace PelteTra.Unity.Api
{
	[XmlTypeAttribute("cached_banners_collection")]
	public class ImageCacheCollection
	{
		const string FILE_NAME = "/cachedBanners.xml";

		[XmlArray("cached_banners")]
		public List<ImageCacheDataModel> CachedBanners;

        // / <summary>
        // / Creates empty cached banners file
        // / </summary>
        static void CreateEmpty() {
			// Overwrites any existing file with an index that holds an empty list.
			ImageCacheCollection collection = new ImageCacheCollection ();
			collection.CachedBanners = new List<ImageCacheDataModel> ();

			XmlSerializer serializer = new XmlSerializer (typeof(ImageCacheCollection), new XmlRootAttribute("cached_banners_collection"));
			TextWriter writer = new StreamWriter ( PersistentPathWithFileName, false );
			serializer.Serialize ( writer, collection );
			writer.Close ();
		}

        // / <summary>
        // / Loads cached banners, creating the data file if missing
        // / </summary>
		public static ImageCacheCollection LoadFromPersistentData(){
            // The folder and an empty file are created first so that the deserializer has a file
            // to open.
            DirectoryInfo dir = new DirectoryInfo(PersistentPath);
            if (!dir.Exists){
                dir.Create ();
            }

            FileInfo file = new FileInfo(PersistentPathWithFileName);
            if( !file.Exists ){        
				CreateEmpty();
			}

			XmlSerializer serializer = new XmlSerializer ( typeof(ImageCacheCollection), new XmlRootAttribute("cached_banners_collection"));

			XmlReader reader = XmlReader.Create ( PersistentPathWithFileName );
			ImageCacheCollection collection = serializer.Deserialize ( reader ) as ImageCacheCollection;
			reader.Close ();

			return collection;
		}

        // / <summary>
        // / Saves cached banners into data file
        // / </summary>
		public static void SaveToPersistentData( ImageCacheCollection offers ){		
			XmlSerializer serializer = new XmlSerializer ( typeof(ImageCacheCollection), new XmlRootAttribute("cached_banners_collection") );
			// This StreamWriter overload overwrites the file rather than appending to it.
			TextWriter writer = new StreamWriter ( PersistentPathWithFileName );

			// Serialize it
			serializer.Serialize (writer, offers);
			writer.Close ();
		}

        // / <summary>
        // / Deletes cached banners file
        // / </summary>
		public static void DeleteCurrentCachedBanners(){		
			FileInfo file = new FileInfo (PersistentPathWithFileName);
			if (file.Exists) {
				file.Delete();
			}		
		}

		public static string PersistentPath {
			get { 
                return Application.persistentDataPath + "/QuariTo/data";
            }
		}

		public static string PersistentPathWithFileName { get { return PersistentPath + FILE_NAME; } }
	}

	public class ImageCacheDataModel: object {
		public string key;
		public string path;

		public ImageCacheDataModel() 
			:base() {
		}


        public ImageCacheDataModel(string key, string path)
            : base() {
			this.key = key;
			this.path = path;
		}
	}

	public static class QuariToImageCache
	{
		public static ImageCacheDataModel GetCache(string key) {
			ImageCacheCollection collection = ImageCacheCollection.LoadFromPersistentData ();

			// Matches with culture-aware CompareTo and returns null when no entry matches.
			ImageCacheDataModel cache = collection.CachedBanners.Find (x => x.key.CompareTo(key) == 0);
			if (cache == null) {
				return null;
			}

			return cache;
		}

        public static Texture2D LoadCachedImage(string key)
        {
            string path = GetPathJPG(key);
            // A key that resolves outside the banners folder, such as one containing "../", gives
            // null without reading the disk.
            if (!IsInBannersFolder(path))
            {
                return null;
            }

            byte[] data = QuariToIO.LoadByte(path);

            if (data == null)
            {
                return null;
            }
           
            // LoadImage replaces this starting size with the image's own dimensions.
            Texture2D texture = new Texture2D(Screen.width, Screen.height);
            texture.LoadImage(data);

            return texture;
        }

        public static void SaveCachedImage(string key, Texture2D img) {
			string path = GetPathJPG (key);
            if (!IsInBannersFolder(path))
            {
                return;
            }

            // JPG quality is 50 out of 100; a null img passes null data to QuariToIO.SaveByte.
            byte[] data = img != null ? img.EncodeToJPG(50) : null;

            DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/QuariTo/banners");
            if (!dir.Exists)
            {
                dir.Create();
            }

            QuariToIO.SaveByte (data, path);

			//save the cache
			ImageCacheCollection collection = ImageCacheCollection.LoadFromPersistentData();
			// Entries are appended without a key check, so saving the same key twice leaves two
			// entries, and GetCache returns the earlier one.
			collection.CachedBanners.Add(new ImageCacheDataModel (key, path));

			ImageCacheCollection.SaveToPersistentData ( collection );
		}

        public static string GetPathJPG(string key)
        {
            return String.Format("{0}/QuariTo/banners/{1}.jpg", Application.persistentDataPath, key);
        }

        private static bool IsInBannersFolder(string path)
        {
            try
            {
                // The base folder gets exactly one trailing separator, so a sibling folder such as
                // banners2 fails the prefix test. For example, key "x/../../data/y" resolves to
                // .../QuariTo/data/y.jpg, which lacks the prefix and is rejected. Paths that
                // GetFullPath cannot resolve reach the catch and are rejected too.
                string baseDir = Path.GetFullPath(Application.persistentDataPath + "/QuariTo/banners").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(baseDir, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
