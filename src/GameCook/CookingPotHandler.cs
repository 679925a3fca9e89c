/*
 * Callback signature that takes one cooking pot and returns nothing.
 */
using UnityEngine;

namespace GameCook
{
    [ExecuteInEditMode]
    public delegate void CookingPotHandler(CookingPot cp);
}
