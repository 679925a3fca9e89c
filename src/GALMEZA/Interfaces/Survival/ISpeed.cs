/*
 * Exposes a ranged Speed value that callers can read and replace.
 */
using GALMEZA.Reusable;
using UnityEngine;

namespace GALMEZA.Interfaces.Survival
{
    public interface ISpeed
    {
        RangedFloatValue Speed { get; set; }
    }
}
