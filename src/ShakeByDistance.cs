/*
 * Keeps one continuous camera shake whose strength grows as Player nears this object. It is full
 * at distance zero and zero at Distance or beyond.
 */
using UnityEngine;

public class ShakeByDistance : MonoBehaviour{
	public GameObject Player;
	public float Distance = 10;

	private EZCameraShake.CameraShakeInstance _shakeInstance;
	
	void Start()
	{
		_shakeInstance = EZCameraShake.CameraShaker.Instance.StartShake(2, 14, 0);
	}


	void Update () 
	{
		var dist = Vector3.Distance(Player.transform.position, transform.position);
		// For example, a distance of 5 with Distance 10 gives half magnitude.
		_shakeInstance.ScaleMagnitude = 1f - Mathf.Clamp01(dist / Distance);
	}
}
