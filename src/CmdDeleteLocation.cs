using System.Linq;
using UnityEngine;

public class CmdDeleteLocation : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public long objectId;

    /// <summary>
    /// The deleted objects leave the environment list.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        ObjectInfo[] deleted = ReadData<ObjectInfo>(str);
        if (deleted == null)
            return false;

        // A new list is swapped in, so a loop still running over the old one is not disturbed.
        var networkController = NetworkController.Instance;
        networkController.EnvironmentList = networkController.EnvironmentList
            .Where(item => !deleted.Any(info => info.objectId == item.objectId)).ToList();
        return true;
    }

    public CmdDeleteLocation Data(string token, string deviceId, long objectId)
    {
        this.CommandName = "deleteLocation";
        personToken = token;
        personDeviceId = deviceId;
        this.objectId = objectId;

        return this;
    }
}
