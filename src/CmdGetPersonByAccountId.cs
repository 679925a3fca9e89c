/*
 * Looks a person up by account id and hands the reply's persons to CmdGetPerson.SetPerson, where
 * the last entry becomes PersonInfo and PersonId.
 */
using UnityEngine;

public class CmdGetPersonByAccountId : CommandProcessor
{
    public string accountId;

    /// <summary>
    /// The person found becomes NetworkController.PersonInfo.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        return CmdGetPerson.SetPerson(ReadData<PersonInfo>(str));
    }

    public CmdGetPersonByAccountId Data(string accountId)
    {
        this.CommandName = "getPersonByAccountId";
        this.accountId = accountId;

        return this;
    }
}
