/*
 * Runs once in edit or play mode. If the LODGroup's first level has no renderers and the object
 * has children, it replaces all levels with one level that uses the first child renderer. It then
 * removes itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetLODLevel : MonoBehaviour {
	bool state=true;
	void Update () {
		
		if (state){
			state=!state;
			LODGroup lod=GetComponent<LODGroup>();
			if (!lod){
				Debug.Log("www");
				return;
			}

			if (lod.GetLODs()[0].renderers.Length==0 && lod.transform.childCount!=0){


				// 0.08 is the screen-relative height below which this single level, and so the
				// object, is culled.
				LOD  nLod=new LOD(0.08f, new Renderer[]{lod.transform.GetComponentInChildren<Renderer>()});
				lod.SetLODs(new LOD[]{nLod});
				lod.RecalculateBounds();	
			}
			Debug.LogError(lod.GetLODs()[0].renderers.Length);

			// Edit mode does not allow Destroy, so the component is removed immediately.
			DestroyImmediate(this);
		}
	}
}
