using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class CmdGetCraftRecord : CommandProcessor
{
    public string personToken;
    public string personDeviceId;

    /// <summary>
    /// Replaces NetworkController.CraftRecords with the reply and raises CraftRecordReady.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        // A craft record is a database row of properties, which JsonUtility does not fill: Json.NET reads it.
        CommandView<GameItems.CraftRecord> view = JsonConvert.DeserializeObject<CommandView<GameItems.CraftRecord>>(str);
        if (view == null || view.data == null)
            return false;

        var networkController = NetworkController.Instance;
        networkController.CraftRecords = new List<GameItems.CraftRecord>(view.data);
        networkController.CraftRecordReady = true;
        return true;
    }

    public CmdGetCraftRecord Data(string token, string deviceId)
    {
        this.CommandName = "getCraftRecord";
        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
