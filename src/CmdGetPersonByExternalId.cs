/*
 * Looks a person up by external id through CmdGetPerson.SetPerson. An empty list still returns
 * true but leaves PersonInfo unchanged.
 */
using UnityEngine;

public class CmdGetPersonByExternalId : CommandProcessor
{
    public string externalId;

    /// <summary>
    /// The person found becomes NetworkController.PersonInfo.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        return CmdGetPerson.SetPerson(ReadData<PersonInfo>(str));
    }

    public CmdGetPersonByExternalId Data(string externalId)
    {
        this.CommandName = "getPersonByExternalId";
        this.externalId = externalId;

        return this;
    }
}
