using UnityEngine;

[System.Serializable]
public class AccountTokenInfo
{
    public int accountId;
    public string accountToken;
}

public class CmdGetAccountToken : CommandProcessor
{
    public string accountToken;
    public string accountDeviceId;
    public string accountLogin;
    public string accountPassword;

    /// <summary>
    /// Stores the account id and token and raises AccountTokenReady, as a new account does.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        AccountTokenInfo[] tokens = ReadData<AccountTokenInfo>(str);
        if (tokens == null || tokens.Length == 0)
            return false;

        var networkController = NetworkController.Instance;
        AccountTokenInfo info = tokens[tokens.Length - 1];
        networkController.AccountInfo.accountId = info.accountId;
        networkController.AccountId = info.accountId;
        networkController.AccountToken = info.accountToken;
        networkController.AccountTokenReady = true;
        return true;
    }

    /// <summary>
    /// The token of the account bound to this device.
    /// </summary>
    public CmdGetAccountToken Data(string accToken, string accDeviceId)
    {
        this.CommandName = "getAccountToken";
        this.accountToken = accToken;
        this.accountDeviceId = accDeviceId;

        return this;
    }

    /// <summary>
    /// The token of the account with this login and password.
    /// </summary>
    public CmdGetAccountToken Data(string accToken, string accLogin, string accPassword)
    {
        this.CommandName = "getAccountToken";
        this.accountToken = accToken;
        this.accountLogin = accLogin;
        this.accountPassword = accPassword;

        return this;
    }
}
