using UnityEngine;

/// <summary>
/// Asks for the item parameters. The reply is only logged.
/// </summary>
public class CmdGetItemParam : CommandProcessor
{
    public string personToken;
    public string personDeviceId;

    public CmdGetItemParam Data(string token, string deviceId)
    {
        this.CommandName = "getItemParam";
        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
