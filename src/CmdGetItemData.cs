using UnityEngine;

/// <summary>
/// Asks for an item record (ItemDataInfo). The reply is only logged.
/// </summary>
public class CmdGetItemData : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public long itemId;

    public CmdGetItemData Data(string token, string deviceId, long itemId)
    {
        this.CommandName = "getItemData";
        personToken = token;
        personDeviceId = deviceId;
        this.itemId = itemId;

        return this;
    }
}
