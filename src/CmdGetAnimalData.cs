using UnityEngine;

/// <summary>
/// Asks for the animal balance. The reply is only logged.
/// </summary>
public class CmdGetAnimalData : CommandProcessor
{
    public string personToken;
    public string personDeviceId;

    public CmdGetAnimalData Data(string token, string deviceId)
    {
        this.CommandName = "getAnimalData";
        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
