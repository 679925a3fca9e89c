/*
 * Exposes a ranged Water value that callers can read and replace.
 */
using GALMEZA.Reusable;
using UnityEngine;

namespace GALMEZA.Interfaces.Survival
{
    public interface IWater
    {
       RangedFloatValue Water { get; set; }
    }
}
