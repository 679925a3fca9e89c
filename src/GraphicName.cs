using UnityEngine;

public class GraphicName : MonoBehaviour {

	[ContextMenu("CreateNames")]
	void CreateNames()
	{
		var goName = new GameObject();
		var tm = goName.AddComponent<TextMesh>();
		goName.transform.position = transform.position - Vector3.up;
		tm.text = gameObject.name;
	}
}
