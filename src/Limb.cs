/*
 * Serializable pairing of an IK goal and hint with the transforms used as their targets.
 */
using System;
using UnityEngine;

[Serializable]
public struct Limb
{
    public string name;
    public AvatarIKGoal limbGoal;
    public AvatarIKHint limbHint;

    public Transform goalTargetTrans;
    public Transform hintTargetTrans;
}
