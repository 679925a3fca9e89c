/*
 * Trigger that damages any object entering it that has an EnvironmentObject on its collider or one
 * of its parents.
 */
using GameItems;
using UnityEngine;

public class Trap : MonoBehaviour
{
    enum TrapTypes
    {
        trap,
        thorns,
        snare
    }
    [SerializeField]
    private bool isActive;
    [SerializeField]
    private TrapTypes _trapType;

    [SerializeField]
    private float _actionRange = 5f;
    [SerializeField]
    private float damage = 5f;
    [SerializeField]
    private float deltaSpeed = 5f;
    [SerializeField]
    private float restTime = 60f;

    private void OnTriggerEnter(Collider _collider)
    {
        EnvironmentObject eobj = _collider.GetComponent<EnvironmentObject>();
        if (eobj == null)
            eobj = _collider.GetComponentInParent<EnvironmentObject>();
        if (eobj == null)
        {
            return;
        }
        DoAction(eobj);
    }

    private void DoAction(EnvironmentObject eobj)
    {
        // The float damage is truncated to int, so 5.9 becomes 5. Null sender and collider mean
        // DamageAplier applies no per-part multiplier.
        eobj.GetDamage((int)damage, DamageType.Null, null, default(Vector3), null);
        // All three trap types deal the same damage; a value outside the enum throws
        // ArgumentOutOfRangeException after the damage is applied.
        switch (_trapType)
        {
            case TrapTypes.trap:
                break;
            case TrapTypes.thorns:
                break;
            case TrapTypes.snare:
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
