using UnityEngine;

/// <summary>
/// A reply entry naming the object that a command changed.
/// </summary>
[System.Serializable]
public class ObjectInfo
{
    public long objectId;
}
