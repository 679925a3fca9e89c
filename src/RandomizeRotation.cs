/*
 * Each time it is enabled, applies a random rotation of 0 to maxAngles per axis, followed by the
 * fixed multiAngle rotation.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RandomizeRotation : MonoBehaviour
{
    [SerializeField]
    Vector3 maxAngles;
    [SerializeField]
    Vector3 multiAngle;
    void OnEnable()
    {
        transform.rotation = Quaternion.Euler(Random.Range(0.0F, maxAngles.x), Random.Range(0.0F, maxAngles.y), Random.Range(0.0F, maxAngles.z)) * Quaternion.Euler(multiAngle.x, multiAngle.y, multiAngle.z);
    }
}
