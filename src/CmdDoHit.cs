using UnityEngine;

/// <summary>
/// A hit on an object of the environment list. The reply (the object hit) is only logged.
/// </summary>
public class CmdDoHit : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public long objectId;

    public CmdDoHit Data(string token, string deviceId, long objectId)
    {
        this.CommandName = "doHit";
        personToken = token;
        personDeviceId = deviceId;
        this.objectId = objectId;

        return this;
    }
}
