/*
 * Contract for world objects that take typed damage at a hit point and can be destroyed.
 */
using GameItems;
using UnityEngine;

interface IEnviromentObject
{
    bool Destroy();
    void GetDamage(float damage, DamageType damageType, Transform sender, Vector3 hitPoint, Collider hitCollider);

    bool IsHitable { get; }
}
