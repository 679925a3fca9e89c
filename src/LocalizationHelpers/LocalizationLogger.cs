/*
 * Records localization lookups that failed or returned an empty value, keeping each kind in its
 * own list and its own XML file under Application.persistentDataPath. On awake it loads both
 * files. While enabled it listens to Localization.OnGetKeyFailed and OnGetKeyEmpty; each new entry
 * is appended and the whole list is rewritten to disk.
 */
using UnityEngine;
using System.Collections.Generic;
using static GALMEZA.Patterns.Base;
using System.IO;

namespace LocalizationHelpers{
	/// <summary>
	/// Singleton for logging missed localization keys
	/// </summary>
	public class LocalizationLogger : SingletonMonoBehaviour <LocalizationLogger>{

		#region PATHS
		private const string MISSED_FILE_NAME = "/missedLocalizationKeys.txt";
		private const string EMPTY_FILE_NAME = "/emptyLocalizationKeys.txt";
		#endregion

		#region UNITY_METHODS

		protected override void OnAwake ()
		{
			base.OnAwake ();
			LoadFile(_emptyKeys,EMPTY_FILE_NAME);
			LoadFile(_missedKeys,MISSED_FILE_NAME);
        }

		private void LoadFile(List<LocalizationLogUnit> keysList, string fileName){
			// A missing file, or one that reads back as null or empty, leaves the list as it was.
			if (File.Exists (Application.persistentDataPath + fileName)) {
				var loadedKeys = XmlSerial.ReadXml<List<LocalizationLogUnit>> (Application.persistentDataPath + fileName);
				if (loadedKeys != null && loadedKeys.Count > 0) {
					keysList.Clear ();
					keysList.AddRange (loadedKeys);
				}
			}
		}

		private void OnEnable(){
			Localization.OnGetKeyFailed +=  OnGetKeyFailedHandler;
			Localization.OnGetKeyEmpty +=  OnGetKeyEmptyHandler;
		}

		private void OnDisable(){
			Localization.OnGetKeyFailed -=  OnGetKeyFailedHandler;
			Localization.OnGetKeyEmpty -=  OnGetKeyEmptyHandler;
		}
		#endregion

		#region LOG_METHODS
		void OnGetKeyFailedHandler(string languageCode, string key,string sceneName){
			WriteLog (_missedKeys,MISSED_FILE_NAME, languageCode, key,sceneName);
		}

		void OnGetKeyEmptyHandler(string languageCode, string key ,string sceneName){
			WriteLog (_emptyKeys,EMPTY_FILE_NAME, languageCode, key,sceneName);
		}

		private void WriteLog(List<LocalizationLogUnit> keysList,string fileName ,string languageCode, string key,string sceneName){
			// Entries are unique per key and language code; the scene name is kept only from the
			// first report.
			var log = keysList.Find (delegate(LocalizationLogUnit logged) {
				return logged.LanguageKey == key && logged.LanguageCode == languageCode;
			});
			if (log == null) {
				var unit = new LocalizationLogUnit ();
				unit.LanguageCode = languageCode;
				unit.LanguageKey = key;
				unit.SceneName = sceneName;
				AddUnit (keysList, fileName,unit);
			}
		}

		private void AddUnit(List<LocalizationLogUnit> keysList,string fileName, LocalizationLogUnit unit){
			keysList.Add (unit);
			Debug.Log ("LocalizationLogger Write to: " + Application.persistentDataPath + fileName);
			// The file is rewritten in full on each new entry, so it mirrors the list.
			XmlSerial.WriteXml<List<LocalizationLogUnit>> (Application.persistentDataPath + fileName, keysList, isAddDateTime: false);
		}
		#endregion

		/// <summary>
		/// Public so LocalizationLogCustomEditor can read and edit the lists; hidden from the
		/// default inspector because that editor draws them itself.
		/// </summary>
		[HideInInspector]
		public List<LocalizationLogUnit> _missedKeys = new List<LocalizationLogUnit> ();
		[HideInInspector]
		public List<LocalizationLogUnit> _emptyKeys = new List<LocalizationLogUnit> ();
	}

	/// <summary>
	/// Helper class for serialize missed keys
	/// </summary>
	[System.Serializable]
	public class LocalizationLogUnit{
		public string LanguageCode;
		public string LanguageKey;
		public string SceneName;
	} 
}
