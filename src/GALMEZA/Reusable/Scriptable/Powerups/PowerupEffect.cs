/*
 * Abstract asset base for an effect that a power-up applies to a GameObject.
 */
using UnityEngine;

namespace GALMEZA.Reusable.Scriptable.Powerups
{
    public abstract class PowerupEffect : ScriptableObject
    {
        public abstract void ApplyTo (GameObject go);
    }
}
