using UnityEngine;

/// <summary>
/// Administrative look-up of the persons of an account. The reply is only logged.
/// </summary>
public class CmdGetPersonAdm : CommandProcessor
{
    public string accountId;
    public string accountToken;

    public CmdGetPersonAdm Data(string accountId, string accToken)
    {
        this.CommandName = "getPersonAdm";
        this.accountId = accountId;
        this.accountToken = accToken;

        return this;
    }
}
