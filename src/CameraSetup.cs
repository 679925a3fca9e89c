/*
 * On start, hands this object's transform to the SimpleFollow on the DayTime instance, when one is
 * present.
 */
using UnityEngine;

public class CameraSetup : GALMEZA.Patterns.Singleton<CameraSetup> {

	public Camera TPCamera;
	public Camera FPCamera;
	public Camera NPCamera;

	// Use this for initialization
	void Start () {
		SimpleFollow cloud = DayTime.Instance.GetComponent<SimpleFollow> ();
		if (cloud) {
			cloud.m_transform = this.transform;
		}

	}
}
