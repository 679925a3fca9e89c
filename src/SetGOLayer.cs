/*
 * Applies Layer to this object once each time set is ticked, because the flag clears itself.
 */
using UnityEngine;

public class SetGOLayer : MonoBehaviour {
	public bool set;
	public int  Layer;
	void Update () {
	
		if (set){
			set=!set;
			gameObject.layer=Layer;
		}
	}
}
