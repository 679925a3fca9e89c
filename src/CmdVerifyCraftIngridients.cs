using UnityEngine;

/// <summary>
/// Asks whether the ingredients for multi crafts of craftId are there. The reply is only logged.
/// </summary>
public class CmdVerifyCraftIngridients : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public int craftId;
    public int multiplier;
    public int enableWorkbenches;

    public CmdVerifyCraftIngridients Data(string token, string deviceId, int craftId, int multi, int enableWorkbenches)
    {
        this.CommandName = "verifyCraftIngridients";
        personToken = token;
        personDeviceId = deviceId;
        this.craftId = craftId;
        this.multiplier = multi;
        this.enableWorkbenches = enableWorkbenches;

        return this;
    }
}
