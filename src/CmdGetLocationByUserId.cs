/*
 * Sends getLocationByUserId with a user id and passes the location entries of the JSON reply to
 * NetworkController.PopulateEnvironmentList.
 */
using UnityEngine;

public class CmdGetLocationByUserId : CommandProcessor
{
    public int userId;

    /// <summary>
    /// The user's objects go to NetworkController.PopulateEnvironmentList.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        LocationListItem[] items = ReadData<LocationListItem>(str);
        NetworkController.Instance.PopulateEnvironmentList(items);
        // PopulateEnvironmentList is called even when ReadData gives null, and only the return
        // value reports that case.
        return items != null;
    }

    public CmdGetLocationByUserId Data(int userId)
    {
        this.CommandName = "getLocationByUserId";
        this.userId = userId;

        return this;
    }
}
