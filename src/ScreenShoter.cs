/*
 * Screenshot tool that also runs in the editor, driven by two inspector checkboxes that Update
 * polls. ShotThis takes one numbered screenshot. Capture starts a coroutine that walks objts: it
 * moves each object to the origin, shows only that object, and takes a front shot and then a side
 * shot by switching which of the two cameras is enabled. Screenshots are written to the persistent
 * data path at three times screen resolution.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// ScreenShoter.
/// Takes front and side screenshots of each object when Capture is ticked,
/// saved to the persistent data path.
/// </summary>
[ExecuteInEditMode]
public class ScreenShoter : MonoBehaviour {
	[SerializeField] bool ShotThis;
	/// <summary>
	/// Appended to the single-shot file name so successive shots get new names; it restarts at 0
	/// whenever the component is reloaded.
	/// </summary>
	int shotCount;

	[SerializeField] bool Capture;
	public GameObject[]	objts;
	[SerializeField] Camera frontCamera;
	[SerializeField] Camera sideCamera;
	void Update () {

		if (ShotThis){
			ShotThis=false;

			Application.CaptureScreenshot(Application.persistentDataPath+
				"/ShotThis"+shotCount+".PNG", 3);
			shotCount++;
			Debug.Log(Application.persistentDataPath);
		}
		if (Capture){
			Capture=false;
			StartCoroutine(CaptureScreen());
		}
	
	}

	IEnumerator CaptureScreen(){

		for (int i = 0; i < objts.Length; i++) {
			GameObject objt=objts[i];
			objt.transform.position=Vector3.zero;
			objt.transform.rotation=Quaternion.identity;
				// Every other entry in objts is deactivated, so each shot shows only this object.
				SetActiveObject(objt);

				yield return new WaitForSeconds(1);
				// True enables the front camera and disables the side camera; false does the
				// reverse.
				SetActiveCamera(true);
				Application.CaptureScreenshot(Application.persistentDataPath+
					"/"+objt.name+"front" + ".PNG", 3);

				yield return new WaitForSeconds(1);

				SetActiveCamera(false);
				Application.CaptureScreenshot(Application.persistentDataPath+
					"/"+objt.name+"side" + ".PNG", 3);
				Debug.Log(Application.persistentDataPath+
					"/"+objt.name+"side" + ".PNG");
				// The screenshot is written at the end of the frame, so waiting one frame lets the
				// side shot finish before the next object is activated.
				yield return null;
		}
	}


	void SetActiveCamera(bool state){

		frontCamera.enabled=state;
		sideCamera.enabled=!state;
	}

	void SetActiveObject(GameObject go){
		foreach (GameObject o in objts) {
			// Matched by reference, so an object that is not in objts would leave every entry
			// hidden.
			o.SetActive(o==go);
		}
	
	}
}
