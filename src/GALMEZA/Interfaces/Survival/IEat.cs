/*
 * Exposes a ranged Eat value that callers can read and replace.
 */
using GALMEZA.Reusable;
using UnityEngine;

namespace GALMEZA.Interfaces.Survival
{
    public interface IEat
    {
        RangedFloatValue Eat { get; set; }
    }
}
