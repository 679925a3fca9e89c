/*
 * Exposes a ranged Warm value that callers can read and replace.
 */
using GALMEZA.Reusable;
using UnityEngine;

namespace GALMEZA.Interfaces.Survival
{
    public interface IWarm
    {
        RangedFloatValue Warm { get; set; }
    }
}
