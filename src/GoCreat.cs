/*
 * Creates one empty GameObject on the next frame after creat becomes true, then clears it.
 */
using UnityEngine;

public class GoCreat : MonoBehaviour {

	private bool creat;

	void Update ()
	{
		if(creat)
		{
			creat = false;
			new GameObject();
		}
	}
}
