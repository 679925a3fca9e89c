using UnityEngine;

/// <summary>
/// Administrative account search: empty filters match every account. The reply is only logged.
/// </summary>
public class CmdGetAccountAdm : CommandProcessor
{
    public string accountToken;
    public string accountName;
    public string accountEMail;
    public string accountPhone;
    public string accountUid;
    public string accountDeviceId;

    public CmdGetAccountAdm Data(string accToken, string accName, string accEMail, string accPhone, string accUid, string accDeviceId)
    {
        this.CommandName = "getAccountAdm";
        this.accountToken = accToken;
        this.accountName = accName;
        this.accountEMail = accEMail;
        this.accountPhone = accPhone;
        this.accountUid = accUid;
        this.accountDeviceId = accDeviceId;

        return this;
    }
}
