/*
 * Stores any serializable object in a file using .NET binary serialization and reads it back.
 * Serialization errors are logged to the Unity console and then rethrown.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class BinSaveToFile
{

		public static void DeleteFile(string filePath)
		{
				try {
						File.Delete (filePath);
				} catch (System.Runtime.Serialization.SerializationException e) {
						Debug.Log ("Exeption: " + e.Message);
						throw;
				}
				return;
		}
		public static void Save (object obj, string filePath)
		{
				// FileMode.Create truncates an existing file, so its old contents are lost even if
				// Serialize then fails.
				System.IO.FileStream fileStream = new FileStream (filePath, System.IO.FileMode.Create);
				BinaryFormatter binFormat = new BinaryFormatter ();
				try {
						binFormat.Serialize (fileStream, obj);
				} catch (System.Runtime.Serialization.SerializationException e) {
						Debug.Log ("Exeption: " + e.Message);
						throw;
				} finally {
						fileStream.Close ();
				}
	
				return;
		}

		public static object Load (string fileName)
		{
				// OpenOrCreate means loading a missing path creates an empty file instead of
				// throwing.
				FileStream fs = new FileStream (fileName, FileMode.OpenOrCreate);
				// Files of zero or one byte are not deserialized and return this empty Hashtable.
				object retObj = new System.Collections.Hashtable ();
				try {
						if (fs.Length > 1) {
								BinaryFormatter formatter = new BinaryFormatter ();
								retObj = formatter.Deserialize (fs);
						}
				} catch (System.Runtime.Serialization.SerializationException e) {
						Debug.Log ("Exeption: " + e.Message);
						throw;
				} finally {
						fs.Close ();
				}
				return retObj;
		}


}
