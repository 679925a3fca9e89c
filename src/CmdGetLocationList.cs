/*
 * Sends getLocationList with the person's token and device id and gives the location entries of
 * the reply to NetworkController.PopulateEnvironmentList.
 */
using UnityEngine;

public class CmdGetLocationList : CommandProcessor
{
    public string personToken;
    public string personDeviceId;

    /// <summary>
    /// The objects around the player go to NetworkController.PopulateEnvironmentList.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        LocationListItem[] items = ReadData<LocationListItem>(str);
        NetworkController.Instance.PopulateEnvironmentList(items);
        // ReadData gives null when the reply does not parse or has no data, and
        // PopulateEnvironmentList still receives that null.
        return items != null;
    }

    public CmdGetLocationList Data(string token, string deviceId)
    {
        this.CommandName = "getLocationList";
        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
