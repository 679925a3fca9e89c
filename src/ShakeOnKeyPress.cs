/*
 * Fires a one-off camera shake on each Left Shift press, with no fade-in and the inspector's
 * magnitude, roughness and fade-out time.
 */
using UnityEngine;

public class ShakeOnKeyPress : MonoBehaviour {

	public float Magnitude = 2;
    public float Roughness = 10;
    public float FadeOutTime = 5;

    // Update is called once per frame
	void Update () 
	{
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            EZCameraShake.CameraShaker.Instance.ShakeOnce(Magnitude, Roughness, 0, FadeOutTime);
        }
	}
}
