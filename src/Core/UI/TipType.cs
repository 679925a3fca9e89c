/*
 * Chooses between two tip presentations; Simple is value 0 and Toast is 1.
 */
using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Patterns;

namespace Core.UI
{
    public enum TipType
    {
        Simple,
        Toast
    }
}
