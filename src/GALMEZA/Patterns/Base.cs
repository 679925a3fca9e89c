using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

namespace GALMEZA.Patterns
{
    /// <summary>
    /// Common helpers: XML (de)serialization, files, StreamingAssets and web loading.
    /// </summary>
    public static class Base
    {
        public enum SaveMode
        {
            Rewrite
        }

        public static class XmlSerial
        {
            /// <summary>
            /// Reads an object from the XML file. A missing or broken file gives default(T).
            /// </summary>
            public static T ReadXml<T>(string path)
            {
                if (!File.Exists(path))
                {
                    Debug.Log("[XmlSerial] No file " + path);
                    return default(T);
                }

                try
                {
                    using (var reader = new StreamReader(path))
                    {
                        return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[XmlSerial] Can't read " + path + ": " + e.Message);
                    return default(T);
                }
            }

            /// <summary>
            /// Writes the object to the XML file (replacing it); with isAddDateTime the file name gets the current date and time.
            /// </summary>
            public static void WriteXml<T>(string path, T obj, bool isAddDateTime)
            {
                if (isAddDateTime)
                {
                    path = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path)
                        + DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss") + Path.GetExtension(path));
                }

                string directory = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                using (var writer = new StreamWriter(path, false))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, obj);
                }
            }

            /// <summary>
            /// Reads an object from XML text. Empty or broken text gives default(T).
            /// </summary>
            public static T GetObjectFromXML<T>(string xml)
            {
                if (string.IsNullOrEmpty(xml))
                {
                    return default(T);
                }

                try
                {
                    using (var reader = new StringReader(xml.TrimStart('\uFEFF')))
                    {
                        return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[XmlSerial] Can't read " + typeof(T).Name + ": " + e.Message);
                    return default(T);
                }
            }

            public static string GetXML(object obj)
            {
                using (var writer = new StringWriter())
                {
                    new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                    return writer.ToString();
                }
            }
        }

        /// <summary>
        /// Reads a file of StreamingAssets (inside the package on Android, so through WWW) and hands its text to onLoaded.
        /// </summary>
        public static IEnumerator GetFileInStreamingAssets(string path, Action<string> onLoaded)
        {
            string url = path.Contains("://") ? path : "file://" + path;
            var www = new WWW(url);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError("[Base] Can't load " + path + ": " + www.error);
            }
            else
            {
                onLoaded(www.text);
            }
            www.Dispose();
        }

        public static void SaveFile(byte[] data, string path, SaveMode mode)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (var file = new FileStream(path, mode == SaveMode.Rewrite ? FileMode.Create : FileMode.CreateNew))
            {
                file.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// The bits as a string of '0' and '1', the first bit first.
        /// </summary>
        public static string ToBitString(BitArray bits)
        {
            var builder = new StringBuilder(bits.Length);
            foreach (bool bit in bits)
            {
                builder.Append(bit ? '1' : '0');
            }
            return builder.ToString();
        }

        /// <summary>
        /// Loads the url: onProgress while it loads, then onError with the error or onLoaded with the text.
        /// </summary>
        public static IEnumerator WWWLoad(string url, Action<float> onProgress, Action<string> onError, Action<string> onLoaded)
        {
            var www = new WWW(url);
            while (!www.isDone)
            {
                if (onProgress != null)
                {
                    onProgress(www.progress);
                }
                yield return null;
            }

            if (www.error != null)
            {
                Debug.Log("[Base] WWWLoad " + url + " error: " + www.error);
                if (onError != null)
                {
                    onError(www.error);
                }
            }
            else if (onLoaded != null)
            {
                onLoaded(www.text);
            }
            www.Dispose();
        }

        public static bool CheckInternetConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
