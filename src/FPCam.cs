/*
 * Each call points the camera at the target, then zeroes roll so only pitch and yaw remain.
 */
using UnityEngine;
using System;

[Serializable]
public class FPCam {

	public Transform camTrans;
	public Transform targetTrans;
	Vector3 newRot;

	public void rotCam () {
		camTrans.LookAt (targetTrans.position);
		newRot = camTrans.eulerAngles;
		newRot.z = 0;
		camTrans.eulerAngles = newRot;
	}
}
