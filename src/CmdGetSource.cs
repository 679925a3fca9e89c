/*
 * Sends getSource for the person, replaces NetworkController.SourceList with the resources of the
 * reply, then sets SourceListReady.
 */
using System.Collections.Generic;
using UnityEngine;

public class CmdGetSource : CommandProcessor
{
    public string personToken;
    public string personDeviceId;

    /// <summary>
    /// Replaces NetworkController.SourceList with the reply and raises SourceListReady.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        BalanceManager.Resource[] sources = ReadData<BalanceManager.Resource>(str);
        // A null array, from no data or a reply that does not parse, returns before anything
        // changes, so SourceList and SourceListReady keep their previous values.
        if (sources == null)
            return false;

        var networkController = NetworkController.Instance;
        networkController.SourceList = new List<BalanceManager.Resource>(sources);
        networkController.SourceListReady = true;
        return true;
    }

    public CmdGetSource Data(string token, string deviceId)
    {
        this.CommandName = "getSource";
        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
