/*
 * Orbits a camera around a target from touch or mouse axes. Pitch builds up in newRot.x, clamped
 * to minLimit and maxLimit, while yaw adds to the camera's current yaw. The caller must set
 * deltaTime before each rotCam.
 */
using UnityEngine;
using CnControls;
using System;

[Serializable]
public class TPCam {

	[HideInInspector]
	public float deltaTime;

	[Range(0, 50)]
	public float sens = 3;
	[Range(-90, 90)]
	public float minLimit = -10;
	[Range(-90, 90)]
	public float maxLimit = 80;
	public Transform camTrans;
	public Transform targetTrans;
	public Vector3 offset;
	public Vector3 newRot;

	public void SetSensetivity(int value) {
		sens = value;
	}

	public void rotCam () {
		newRot.x -= CnInputManager.GetAxis("MouseTouchY") * sens * deltaTime;
		newRot.x = Mathf.Clamp (newRot.x, minLimit, maxLimit);
		newRot.y = camTrans.eulerAngles.y + CnInputManager.GetAxis("MouseTouchX") * sens * deltaTime;
		camTrans.eulerAngles = newRot;
		// Rotating offset keeps it relative to the view. With offset (0,2,-5) and no rotation, the
		// camera sits 2 units above and 5 behind the target.
		camTrans.position = camTrans.rotation * offset + targetTrans.position;
	}
}
