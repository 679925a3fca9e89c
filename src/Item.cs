using System;

/// <summary>
/// An item and its count in a drop, a slot or a chest. rate: the chance (0..1) that a drop gives it;
/// handlerId: who holds it (0 the player's inventory, else the chest id).
/// </summary>
[Serializable]
public class Item
{
    public int id;
    public string name;
    public int count;
    public float rate = 1;
    public int handlerId;

    public Item CreateCopy()
    {
        return (Item)MemberwiseClone();
    }
}
