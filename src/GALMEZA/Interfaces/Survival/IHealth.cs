/*
 * Exposes a ranged Health value; unlike the other survival stats, it has no setter.
 */
using GALMEZA.Reusable;
using UnityEngine;

namespace GALMEZA.Interfaces.Survival
{
    public interface IHealth
    {
        RangedFloatValue Health { get; }
    }
}
