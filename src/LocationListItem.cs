using UnityEngine;

/// <summary>
/// One object of the location list that the server sends: its id and type (1 a tree, 5 another
/// player), position, rotation and the serialized animator state (PersonAnimationItem as JSON).
/// </summary>
[System.Serializable]
public class LocationListItem
{
    public long objectId;
    public int objectType;
    public float posX;
    public float posY;
    public float posZ;
    public float quaternionX;
    public float quaternionY;
    public float quaternionZ;
    public float quaternionW;
    public string animationId;
}
