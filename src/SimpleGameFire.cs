/*
 * Switches a fire effect and its light together and broadcasts every change, with this transform,
 * through a static event.
 */
using UnityEngine;
using System;

public class SimpleGameFire : MonoBehaviour {

	[SerializeField]
	private GameObject fireObject;
	[SerializeField]
	private GameObject  light;
	private bool fire;

	public static event Action<Transform,bool> OnChangeFireState;

	public bool IsFire
	{
		get
		{
			// Reports false while the object is inactive in the hierarchy, even if the stored flag
			// is true.
			return gameObject.activeInHierarchy & fire;
		}
		set
		{
			fire = value;
			light.SetActive (value);
			if (fireObject)
				fireObject.SetActive (value);

			if (OnChangeFireState != null)
				OnChangeFireState (transform,value);
		}
	}

	void OnDisable()
	{
		IsFire = false;
	}

}
