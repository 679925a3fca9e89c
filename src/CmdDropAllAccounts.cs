/*
 * Sends the parameterless dropAllAccounts command and copies the base reply check into
 * NetworkController.AccountsDroped.
 */
using UnityEngine;

public class CmdDropAllAccounts : CommandProcessor
{
    /// <summary>
    /// Raises NetworkController.AccountsDroped when the server confirms.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        bool dropped = base.ProcessCommand(str);
        // A failed reply also sets the flag, which clears an earlier true.
        NetworkController.Instance.AccountsDroped = dropped;
        return dropped;
    }

    public CmdDropAllAccounts Data()
    {
        this.CommandName = "dropAllAccounts";

        return this;
    }
}
