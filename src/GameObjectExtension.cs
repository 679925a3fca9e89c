/*
 * Sets the active state of every non-null object in an array, and tolerates a null array.
 */
using UnityEngine;

public static class GameObjectExtension {

	public static void SetActiveAll(this GameObject[] objects, bool state)
	{
		if (objects != null) 
		{
			foreach (GameObject obj in objects) {
				if (obj != null)
					obj.SetActive (state);
			}
		}
	}
}
