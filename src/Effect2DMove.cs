/*
 * Plain data holder that pairs a viewport position with an icon object.
 */
using UnityEngine;

public class Effect2DMove
{
    public Vector2 ViewportPosition;
    public GameObject Icon;
}
