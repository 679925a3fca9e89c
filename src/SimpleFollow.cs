using UnityEngine;

/// <summary>
/// simple following position from one transform to this transform with freeze axis
/// </summary>
[ExecuteInEditMode]
public class SimpleFollow : MonoBehaviour 
{
	public static SimpleFollow instance;

	[SerializeField]
	Transform _transform;

	public Transform m_transform
	{
		get
		{
			return _transform;
		}

		set
		{
			_transform = value;
		}
	}

	[SerializeField]
	bool useLocal;

	public bool freezeX, freezeY, freezeZ;

	/// <summary>
	/// if you want following by your own delta
	/// </summary>
	public Vector3 deltaPosition;

	/// <summary>
	/// by default if you're not insert delta
	/// calculate differense between current position and position from followed(by trhansform)
	/// </summary>
	public Vector3 startPosition;

	public bool makeInstance;

	[Range(0,5)]
	[SerializeField]
	float smooth = 0.25f;

	Vector3 plusDelta = Vector3.zero;

	void Awake()
	{
		if (makeInstance) {
			instance = this;
		}

		if (startPosition == Vector3.zero) {
			startPosition = transform.position;
		}

		if (deltaPosition == Vector3.zero) {
			deltaPosition = startPosition - m_transform.position;
		}

	}

	void LateUpdate() 
	{
		if (m_transform != null) {
			transform.position = m_transform.position + deltaPosition;
			if (useLocal) {
				transform.rotation = m_transform.rotation;
			}

			if (freezeX)
				transform.position -= (transform.position.x - startPosition.x) * Vector3.right;
			if (freezeY)
				transform.position -= (transform.position.y - startPosition.y) * Vector3.up;
			if (freezeZ)
				transform.position -= (transform.position.z - startPosition.z) * Vector3.forward;
		}
	}
}
