using UnityEngine;

/// <summary>
/// Moves count of an item from one place to another (inventory, chest chestExtId). The reply is only logged.
/// </summary>
public class CmdMoveItemData : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public int itemId;
    public int count;
    public int fromPlaceId;
    public int toPlaceId;
    public int chestExtId;

    public CmdMoveItemData Data(string token, string deviceId, int itemId, int count, int fromPlaceId, int toPlaceId, int chestExtId)
    {
        this.CommandName = "moveItemData";
        personToken = token;
        personDeviceId = deviceId;
        this.itemId = itemId;
        this.count = count;
        this.fromPlaceId = fromPlaceId;
        this.toPlaceId = toPlaceId;
        this.chestExtId = chestExtId;

        return this;
    }
}
