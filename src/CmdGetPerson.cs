using UnityEngine;

public class CmdGetPerson : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public long personId;

    /// <summary>
    /// The person in the reply becomes NetworkController.PersonInfo; with several entries the last wins.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        return SetPerson(ReadData<PersonInfo>(str));
    }

    /// <summary>
    /// personId 0 asks for the person of the token.
    /// </summary>
    public CmdGetPerson Data(string token, string deviceId, long personId)
    {
        this.CommandName = "getPerson";
        personToken = token;
        personDeviceId = deviceId;
        this.personId = personId;

        return this;
    }

    /// <summary>
    /// Shared by the commands that look a person up.
    /// </summary>
    public static bool SetPerson(PersonInfo[] persons)
    {
        if (persons == null)
            return false;

        var networkController = NetworkController.Instance;
        foreach (PersonInfo person in persons)
        {
            networkController.PersonInfo = person;
            networkController.PersonId = person.personId;
        }
        return true;
    }
}
