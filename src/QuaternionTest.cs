/*
 * Rotates the object every frame, in edit mode as well, according to the selected mode: facing
 * away from the target, or using fixed Euler angles.
 */
using UnityEngine;

[ExecuteInEditMode]
public class QuaternionTest : MonoBehaviour
{
    [SerializeField]
    Vector3 offset;
    [SerializeField]
    Quaternion quater;
    [SerializeField]
    Transform target;
    [SerializeField]
    QaternionMode mode;

    enum QaternionMode
    {
        LookTo,
        EulerAngle,
        Quater
    }

    // Update is called once per frame
    void Update()
    {
        switch (mode)
        {
            case QaternionMode.LookTo: LookTo(); break;
            case QaternionMode.EulerAngle: Angle(); break;
            // The Quater mode also calls LookTo.
            case QaternionMode.Quater: LookTo(); break;
        }
    }

    void LookTo()
    {
        // The direction runs from the target to this object, so its forward axis points away from
        // the target; the target must be assigned.
        transform.rotation = Quaternion.LookRotation(transform.position - target.position, Vector3.up);
    }

    void Angle()
    {
        transform.rotation = Quaternion.Euler(offset);
    }

    void Quater()
    {
        transform.rotation = Quaternion.Euler(offset);
    }
}
