/*
 * Free-flying camera: movement axes move it along its own forward and right, and rotation axes
 * change pitch and yaw, with pitch clamped and roll held at zero.
 */
using CnControls;
using UnityEngine;


// ReSharper disable once CheckNamespace
public class FlyCamera : MonoBehaviour {
	private float _camH;
	public float _camV;
	[SerializeField]
	public string horizontalAxisMove = "Horizontal";
	[SerializeField]
	public string verticalAxisMove = "Vertical";
	[SerializeField]
	public string horizontalAxisRotate = "MouseTouchX";
	[SerializeField]
	public string verticalAxisRotate = "MouseTouchY";
    
	[SerializeField] private Vector2 cameraMinMaxAngle = new Vector2(-45,60);

	void Update () 
	{
		float _axisMoveV = CnInputManager.GetAxis (verticalAxisMove);
		float _axisMoveH = CnInputManager.GetAxis (horizontalAxisMove);
	    if (CnInputManager.GetButton("Jump"))
	    {
	        // Holding Jump makes movement 30 times faster; movement is applied per frame without
	        // deltaTime.
	        _axisMoveV *= 30;
            _axisMoveH *= 30;
	    }
		_camV -= CnInputManager.GetAxis (verticalAxisRotate) * Time.deltaTime; // поворот относительно OX
		// _camV accumulates pitch and is clamped to cameraMinMaxAngle, while _camH is only this
		// frame's yaw change added to the current yaw.
		_camH = CnInputManager.GetAxis (horizontalAxisRotate)* Time.deltaTime; // поворот относительно OY

		_camV = Mathf.Clamp (_camV, cameraMinMaxAngle.x, cameraMinMaxAngle.y);
		
		transform.rotation = Quaternion.Euler(_camV ,transform.rotation.eulerAngles.y + _camH , 0);
		transform.position += transform.forward * _axisMoveV + transform.right * _axisMoveH;
	}
}
