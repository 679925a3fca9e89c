/*
 * Creates one persistent shake that starts faded out; the player entering this trigger fades it in
 * and leaving fades it out.
 */
using UnityEngine;
using EZCameraShake;

public class ShakeOnTrigger : MonoBehaviour {

	private CameraShakeInstance _shakeInstance;
    
	void Start () 
	{
        _shakeInstance = CameraShaker.Instance.StartShake(2, 15, 2);
        _shakeInstance.StartFadeOut(0);
        // With this false, the faded-out instance stays available for later fade-ins instead of
        // being removed.
        _shakeInstance.DeleteOnInactive = false;
	}

	void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag("Player"))
		{
			_shakeInstance.StartFadeIn(1);
		}
	}

    void OnTriggerExit(Collider c)
    {
        if (c.CompareTag("Player"))
        {
            // Fades out over three seconds after fading in over one.
            _shakeInstance.StartFadeOut(3);
        }
    }
}
