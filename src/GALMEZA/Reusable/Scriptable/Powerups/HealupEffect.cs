/*
 * One-shot power-up that adds HealValue to the target's health through its IHealth component. A
 * target without an IHealth component is left unchanged.
 */
using GALMEZA.Interfaces.Survival;
using UnityEngine;

namespace GALMEZA.Reusable.Scriptable.Powerups
{
    public class HealupEffect : PowerupEffect
    {
        public float HealValue;

        public override void ApplyTo(GameObject go)
        {
            var healthComponent = go.GetComponent<IHealth>();
            if (healthComponent != null)
            {
                healthComponent.Health.CurrentValue += HealValue;
            }
        }
    }
}
