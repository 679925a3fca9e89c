/*
 * Context-menu helper that spawns a TextMesh label showing this object's name one unit below it.
 */
using UnityEngine;

public class GraphicName : MonoBehaviour {

	[ContextMenu("CreateNames")]
	void CreateNames()
	{
		var label = new GameObject();
		var tm = label.AddComponent<TextMesh>();
		label.transform.position = transform.position - Vector3.up;
		tm.text = gameObject.name;
	}
}
