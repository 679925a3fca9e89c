/*
 * Arguments for the pickup progress effect: where it appears, how many seconds it fills over, and
 * what runs at the end.
 */
using System;
using UnityEngine;

public class PuckupProgressArgs : IEffect2DArgs
{
    public string Name
    {
        get { return "Puckup progress effect"; }
    }
    public Vector3 WorldPosition;
    public float Time;
    public Action Callback;
}
