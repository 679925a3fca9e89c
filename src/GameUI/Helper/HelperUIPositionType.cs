/*
 * Screen anchor for the helper UI: top center, bottom left or top left.
 */
using GALMEZA.Patterns;
using UnityEngine;

namespace GameUI.Helper
{
    public enum HelperUIPositionType
    {
        TopCenter,
        BottomLeft,
        TopLeft
    }
}
