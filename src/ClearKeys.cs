using UnityEngine;

public class ClearKeys : MonoBehaviour {
	// Use this for initialization
	void Start () {
        PlayerPrefs.DeleteAll();
	}
}
