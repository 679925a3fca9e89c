using UnityEngine;

/// <summary>
/// Has no fields or behaviour. Only its presence on a GameObject can be observed.
/// </summary>
public class QuestCondition : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
