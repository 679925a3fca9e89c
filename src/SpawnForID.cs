/*
 * Keeps a list of spawn records, each an id with a position, and stores it as XML in the
 * persistent data folder. The inspector list is written there at start if no file exists, and
 * LoadSpawnTable reads the file back.
 */
using static GALMEZA.Patterns.Base;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

public class SpawnRecord{
	
	public int Id;

	public float X;

	public float Y;

	public float Z;

	public Vector3 spawnPoint {
		get {
			return new Vector3(X, Y, Z);
		}
	}
}

public class SpawnForID : MonoBehaviour {

	public List<SpawnRecord> SpawnRecords;

	public static string filename = "spawnPointsByID.xml";

	public static string fullPath {
		get {
			return Application.persistentDataPath + Path.DirectorySeparatorChar +filename;
		}
	}

	[ContextMenu("Save XML")]
	void Save() {

		List<SpawnRecord> list = new List<SpawnRecord>();

		list.AddRange(SpawnRecords);


		XmlSerial.WriteXml<List<SpawnRecord>>(fullPath, list, false);
	}

	public void LoadSpawnTable() {
		SpawnRecords = XmlSerial.ReadXml<List<SpawnRecord>>(fullPath);
	}

	void Start () {
		// Writes only when no file exists yet, so a saved table is not overwritten by inspector
		// values at start.
		if(!File.Exists(fullPath)) {
			Save();
		}
	}
}
