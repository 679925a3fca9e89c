/*
 * Requests the account for a token and device id, then copies each returned account into
 * NetworkController's AccountInfo and AccountId.
 */
using UnityEngine;
using Networking;

public class CmdGetAccount : CommandProcessor
{
    public string accountToken;
    public string accountDeviceId;

    /// <summary>
    /// The account in the reply becomes NetworkController.AccountInfo; with several entries the last wins.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        AccountInfo[] accounts = ReadData<AccountInfo>(str);
        // An empty array still returns true and leaves the stored account unchanged.
        if (accounts == null)
            return false;

        var networkController = NetworkController.Instance;
        foreach (AccountInfo account in accounts)
        {
            networkController.AccountInfo = account;
            // AccountId is set in the same step, so both values come from the same entry.
            networkController.AccountId = account.accountId;
        }
        return true;
    }

    public CmdGetAccount Data(string accToken, string accDeviceId)
    {
        this.CommandName = "getAccount";
        this.accountToken = accToken;
        this.accountDeviceId = accDeviceId;

        return this;
    }
}
