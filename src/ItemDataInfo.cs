using UnityEngine;

/// <summary>
/// One item record as the server keeps it: the item, its count and durability, and where it lies
/// (place, slot, chest).
/// </summary>
[System.Serializable]
public class ItemDataInfo
{
    public long itemDataId;
    public int count;
    public int durability;
    public int placeId;
    public int slot;
    public int itemId;
    public int chestId;
    public int chestExtId;
}
