using UnityEngine;

/// <summary>
/// Deletes all data on the server; needs the administrative token. The reply is only logged.
/// </summary>
public class CmdDeleteAll : CommandProcessor
{
    public string administrativeToken;

    public CmdDeleteAll Data(string adminToken)
    {
        this.CommandName = "deleteAll";
        this.administrativeToken = adminToken;

        return this;
    }
}
