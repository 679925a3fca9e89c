/*
 * The answer state of the rating prompt: None, No, Later or Yes.
 */
using UnityEngine;

namespace GameUI.RateUs
{
    public enum RateUsState
    {
        None,
        No,
        Later,
        Yes
    }
}
