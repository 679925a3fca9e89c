using UnityEngine;

/// <summary>
/// Deletes an item record. The reply is only logged.
/// </summary>
public class CmdDeleteItemData : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public long itemDataId;

    public CmdDeleteItemData Data(string token, string deviceId, long itemDataId)
    {
        this.CommandName = "deleteItemData";
        personToken = token;
        personDeviceId = deviceId;
        this.itemDataId = itemDataId;

        return this;
    }
}
