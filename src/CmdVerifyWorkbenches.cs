/*
 * Sends verifyWorkbenches with the client's workbench value, then stores the value the server
 * sends back in NetworkController.EnableWorkbenches and sets WorkbenchesVerified.
 */
using UnityEngine;

/// <summary>
/// JsonUtility reads each data entry of the reply into this class, so the field name must match the
/// key in the reply.
/// </summary>
[System.Serializable]
public class WorkbenchesInfo
{
    public int enableWorkbenches;
}

public class CmdVerifyWorkbenches : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public int enableWorkbenches;

    /// <summary>
    /// Stores the workbenches the server confirms in EnableWorkbenches and raises WorkbenchesVerified.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        WorkbenchesInfo[] infos = ReadData<WorkbenchesInfo>(str);
        // A missing or empty array leaves EnableWorkbenches and the flag untouched. With several
        // entries the last one is used.
        if (infos == null || infos.Length == 0)
            return false;

        var networkController = NetworkController.Instance;
        networkController.EnableWorkbenches = infos[infos.Length - 1].enableWorkbenches;
        networkController.WorkbenchesVerified = true;
        return true;
    }

    public CmdVerifyWorkbenches Data(string token, string deviceId, int enableWorkbenches)
    {
        this.CommandName = "verifyWorkbenches";
        personToken = token;
        personDeviceId = deviceId;
        this.enableWorkbenches = enableWorkbenches;

        return this;
    }
}
