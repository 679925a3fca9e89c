/*
 * Environment object that scales incoming damage by the body part whose collider was hit. A
 * context-menu action rebuilds the part list with one entry per HumanoidParts value. GetDamage
 * rescales only when a hit collider is given, then passes the result to the base handler.
 */
using System.Linq;
using GameItems;
using UnityEngine;

[System.Serializable]
public class DamageGetter
{
    public string name;
    public HumanoidParts parts;

    [SerializeField] public Collider[] colliders;
    [SerializeField] public float multiply = 1f;

    public DamageGetter(HumanoidParts parts)
    {
        // Assigning through the property also sets name, so inspector entries are labelled by
        // part.
        Parts = parts;
    }

    public HumanoidParts Parts
    {
        get { return this.parts; }

        set
        {
            this.parts = value;
            name = value.ToString();
        }
    }
}

public class DamageAplier : EnvironmentObject
{
    [SerializeField] private DamageGetter[] damageColliders;

    [ContextMenu("Initialize Damage Colliders")]
    void InitializeDamageColliders()
    {
        // Entries follow the enum's declaration order, and the existing array, including assigned
        // colliders, is replaced.
        string[] names = System.Enum.GetNames(typeof(HumanoidParts));
        HumanoidParts[] parts = System.Enum.GetValues(typeof(HumanoidParts)).Cast<HumanoidParts>().ToArray();

        damageColliders = new DamageGetter[names.Length];
        Debug.Log(parts.Length);
        Debug.Log(damageColliders.Length);
        for (int i = 0; i < damageColliders.Length; i++)
        {
            damageColliders[i] = new DamageGetter(parts[i]);
        }
    }

    /// <summary>
    /// Linear search over every part's colliders; the first match wins. Example: damage 20 on a
    /// collider with multiply 2 returns 40. A collider listed under no part returns 0, so the hit
    /// does no damage.
    /// </summary>
    public float RecalculateDamageOnCollider(float damage, Collider collider)
    {
        for (int i = 0; i < damageColliders.Length; i++)
        {
            for (int j = 0; j < damageColliders[i].colliders.Length; j++)
            {
                if (damageColliders[i].colliders[j] == collider)
                {
                    Debug.Log(collider.name + " Found");
                    return damage * damageColliders[i].multiply;
                }
            }
        }
        Debug.Log(collider + " Collider not found");
        return 0;
    }

    public override void GetDamage(float damage, DamageType damageType, Transform sender, Vector3 hitPoint,
        Collider hitCollider)
    {
        // With no collider, for example from Trap, the damage passes through unscaled.
        if (hitCollider != null)
            damage = RecalculateDamageOnCollider(damage, hitCollider);
        base.GetDamage(damage, damageType, sender, hitPoint, hitCollider);
    }
}
