/*
 * Sends lastCraft for the person. CraftInfo.Last picks one of the reply's craft entries, which is
 * applied to NetworkController before ReadyToContinueLastCraft is set.
 */
using UnityEngine;

public class CmdLastCraft : CommandProcessor
{
    public string personToken;
    public string personDeviceId;

    /// <summary>
    /// Stores the craft still running on the server, if any, and raises ReadyToContinueLastCraft.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        CraftInfo craft = CraftInfo.Last(ReadData<CraftInfo>(str));
        // When CraftInfo.Last gives null, nothing is applied and the ready flag stays as it was.
        if (craft == null)
            return false;

        var networkController = NetworkController.Instance;
        craft.Apply(networkController);
        networkController.ReadyToContinueLastCraft = true;
        return true;
    }

    public CmdLastCraft Data(string token, string deviceId)
    {
        this.CommandName = "lastCraft";
        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
