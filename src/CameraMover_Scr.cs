/*
 * Flies the third-person camera root from the first-person camera's pose through each target
 * transform in turn, holds it at the last target for one real-time second, then eases it back and
 * restores its parent, local pose and animator. The coroutine finds both cameras by scene name, so
 * objects named FPCamera and TPCameraRoot must exist. Near cameras are switched off for the whole
 * flight and back on before the final restore. All timing uses unscaled time, so the move still
 * runs with Time.timeScale at zero.
 */
using System.Collections;
using UnityEngine;

public class CameraMover_Scr : MonoBehaviour {

	public static IEnumerator CameraMoveEnum(Transform[] targetTrans, float speed) {
		if(targetTrans.Length > 0) {
			float minDist = 0.1f;
			GameObject FPCamera = GameObject.Find ("FPCamera");
			Transform FPCameraTrans = FPCamera.transform;

			GameObject TPCameraRoot = GameObject.Find ("TPCameraRoot");
			GameObject TPCamera = GameObject.Find ("TPCamera");
			Transform root = TPCameraRoot.transform;
			Camera TPCam = TPCamera.GetComponent<Camera> ();
			Animator anim = TPCameraRoot.GetComponent<Animator>();

			// Saved so the root can be reattached with its exact local pose once the flight ends.
			Transform oldRoot = root.parent;
			Vector3 localPos = root.localPosition;
			Quaternion localRot = root.localRotation;
			Vector3 position = root.position;
			Quaternion rot = root.rotation;

			SettingsController.Instance.SetActiveNearCameras(false);
				
			// The animator is disabled first so it cannot overwrite the root's transform while the
			// coroutine drives it.
			anim.enabled = false;
			root.parent = null;
			root.position = FPCameraTrans.position;
			root.rotation = FPCameraTrans.rotation;

			for(int i = 0; i < targetTrans.Length; i++) {
				while(Vector3.Distance(root.position, targetTrans[i].position) > minDist) {
					// With speed 5 and a 0.02 s frame, c is 0.1: the root moves 0.1 units and
					// turns 1 degree that frame.
					float c = speed * Time.unscaledDeltaTime;
					root.position = Vector3.MoveTowards(root.position, targetTrans[i].position, c);
					root.rotation = Quaternion.RotateTowards(root.rotation, targetTrans[i].rotation, c*10);
					yield return new WaitForEndOfFrame();
				}
			}
			// Parenting to the last target keeps the root with it during the one-second hold.
			root.parent = targetTrans[targetTrans.Length-1];
			yield return new WaitForSecondsRealtime(1);
			root.parent = null;
			// The loop ends once either the distance or the angle falls within minDist. Lerp
			// covers a fraction c of the remaining gap each frame, so the approach slows as it
			// closes.
			while(Vector3.Distance(root.position, position) > minDist && Quaternion.Angle(root.rotation, rot) > minDist) {
				float c = speed * Time.unscaledDeltaTime;
				root.position = Vector3.Lerp(root.position, position, c);
				root.rotation = Quaternion.Lerp(root.rotation, rot, c);
				yield return new WaitForEndOfFrame();
			}
			SettingsController.Instance.SetActiveNearCameras(true);

			root.parent = oldRoot;
			root.localPosition = localPos;
			root.localRotation = localRot;
			anim.enabled = true;
		}
	}

}
