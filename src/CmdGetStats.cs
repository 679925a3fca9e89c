using UnityEngine;

/// <summary>
/// Asks for the stats that CmdChangeStats stored. The reply is only logged.
/// </summary>
public class CmdGetStats : CommandProcessor
{
    public string personToken;
    public string personDeviceId;

    public CmdGetStats Data(string token, string deviceId)
    {
        this.CommandName = "getStats";
        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
