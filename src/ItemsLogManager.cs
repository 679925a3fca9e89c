using UnityEngine;

/// <summary>
/// Component for handling logs about resources received
/// </summary>
public class ItemsLogManager : MonoBehaviour {
	public static ItemsLogManager instance;
	/// <summary>
	/// Prefab to spawn log
	/// </summary>
	public GameObject prefab;
	/// <summary>
	/// Canvas
	/// </summary>
	public Transform root;
	/// <summary>
	/// Add single log about resource
	/// </summary>
	/// <param name="id">item's ID</param>
	/// <param name="count">amount</param>
	public void AddLog(int id,int count){
		GameObject logSlot = SmartPool.Instance.Spawn (prefab);
		logSlot.transform.SetParent (root == null ? transform : root);
		logSlot.transform.localScale = Vector3.one;
		logSlot.GetComponent<LoggingSlot> ().InitializeSlot (id, count);
	}
	/// <summary>
	/// Handle instance
	/// </summary>
	void Awake(){
		instance = this;
	}
}
