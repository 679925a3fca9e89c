using UnityEngine;

public class GoCreat : MonoBehaviour {

	private bool creat;

	void Update ()
	{
		if(creat)
		{
			creat = false;
			GameObject go2 = new GameObject();
		}
	}
}
