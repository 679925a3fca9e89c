/*
 * Gives damageable world objects a type and a ranged health that refills on each enable. Incoming
 * damage is kept in full when its type matches and halved otherwise. On depletion the object
 * raises its HP bar event and then removes itself. Removal first unregisters any workbench from
 * crafting and calls the shared static destroy callback, then despawns the object to the pool.
 */
using System;
using UnityEngine;

using GameItems;
using GALMEZA.Reusable;
using GALMEZA.Interfaces.Survival;

[Serializable]
[ExecuteInEditMode]
public class EnvironmentObject : MonoBehaviour, IEnviromentObject, IHealth
{
    public DamageType objectType;

    public RangedFloatValue Health { get { return _health; } set { _health = value; } }

    [SerializeField]
    protected RangedFloatValue _health = new RangedFloatValue();
    public event Action<float> onGetDamage = (a) => { };

    public virtual bool IsHitable
    {
        get { return Health.CurrentValue > 0; }
        // The setter discards its value, so hittability always follows CurrentValue.
        private set { }
    }

    public const int ReduceCoof = 2;

    /// <summary>
    /// Static, so one callback is shared by every environment object.
    /// </summary>
    public static Action destroy = null;

    void SetParent()
    {
        // Casts down from 100 units above and parents to each hit that has a MeshCollider in turn,
        // so the last such hit in the array wins.
        var rHits = Physics.RaycastAll(transform.position + Vector3.up * 100, Vector3.down);
        foreach (var h in rHits)
        {
            if (h.transform.GetComponent<MeshCollider>())
            {
                transform.SetParent(h.transform);
            }
        }
    }

    public virtual void OnEnable()
    {
        Health.CurrentValue = Health.MaxValue;
    }

    public virtual void GetDamage(float damage, DamageType damageType = DamageType.Null, Transform sender = null, Vector3 hitPoint = default(Vector3), Collider hitCollider = null)
    {
        if (damage == 0)
            return;
        damage = ReduceDamage(damage, damageType);
        onGetDamage(damage);
        Health.CurrentValue -= damage;
        if (Health.CurrentValue > 0) return;
        IsHitable = false;
        if (updateHpBar != null)
            updateHpBar(Health.Percents, objectType.ToString());
        Destroy();
    }

    public event Action<float, string> updateHpBar;

    public float ReduceDamage(float damage, DamageType damageType)
    {
        // E.g. 10 damage of another type becomes 5.
        return (damageType == objectType) ? damage : damage / ReduceCoof;
    }

    private static Action<float> _getDamage;
    public virtual bool Destroy()
    {
        var workbench = this.GetComponent<GameWorkbench>();
        if (workbench != null)
        {
            CraftManager.instance.RemoveWorkBench(workbench.WbStates);
        }
        if (destroy != null)
            destroy();
        GoogleAnalyticsService.SendEvent("System", "Destroy " + this.gameObject.name, "Objects Destroy", 1);
        SmartPool.Instance.Despawn(gameObject);
        return false;
    }
}
