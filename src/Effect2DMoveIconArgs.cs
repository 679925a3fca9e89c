/*
 * Arguments for the icon-move effect: a start viewport position and a sprite, under a fixed name.
 */
using System;
using UnityEngine;

[Serializable]
public class Effect2DMoveIconArgs : IEffect2DArgs
{
    public string Name
    {
        get { return "Move Icon"; }
    }
    public Vector2 ViewportPosition;
    public Sprite Icon;
}
