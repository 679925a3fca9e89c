/*
 * Where a comics element sits: top, bottom, left, right or center.
 */
using GALMEZA.Patterns;
using UnityEngine;

namespace GameUI.Comics
{
    public enum ComicsElementPositionType
    {
        Top,
        Bottom,
        Left,
        Right,
        Center
    }
}
