/*
 * Sends getLocationByUserIdAndTime with a user id and a fromDate string, and passes the location
 * entries of the reply to NetworkController.PopulateEnvironmentList.
 */
using UnityEngine;

public class CmdGetLocationByUserIdAndTime : CommandProcessor
{
    public int userId;
    public string fromDate;

    /// <summary>
    /// The user's objects changed since fromDate go to NetworkController.PopulateEnvironmentList.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        LocationListItem[] items = ReadData<LocationListItem>(str);
        NetworkController.Instance.PopulateEnvironmentList(items);
        // Success means only that the reply had a data array, and the list is handed on either
        // way, as null when there is none.
        return items != null;
    }

    public CmdGetLocationByUserIdAndTime Data(int userId, string fromDate)
    {
        this.CommandName = "getLocationByUserIdAndTime";
        this.userId = userId;
        this.fromDate = fromDate;

        return this;
    }
}
