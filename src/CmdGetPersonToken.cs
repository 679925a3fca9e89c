/*
 * Sends getPersonToken with a token, a device id and a person name. The person id and token from
 * the reply are stored in NetworkController, and PersonTokenReady is raised.
 */
using UnityEngine;

/// <summary>
/// Serializable so JsonUtility can fill one of these from each entry of the reply's data array.
/// </summary>
[System.Serializable]
public class PersonTokenInfo
{
    public long personId;
    public string personToken;
}

public class CmdGetPersonToken : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public string personName;

    /// <summary>
    /// Stores the person id and token and raises PersonTokenReady, as a new person does.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        PersonTokenInfo[] tokens = ReadData<PersonTokenInfo>(str);
        if (tokens == null || tokens.Length == 0)
            return false;

        var networkController = NetworkController.Instance;
        // With several entries the last one wins, so three entries give tokens[2].
        PersonTokenInfo info = tokens[tokens.Length - 1];
        networkController.PersonId = info.personId;
        networkController.PersonToken = info.personToken;
        networkController.PersonTokenReady = true;
        return true;
    }

    public CmdGetPersonToken Data(string token, string deviceId, string personName)
    {
        this.CommandName = "getPersonToken";
        personToken = token;
        personDeviceId = deviceId;
        this.personName = personName;

        return this;
    }
}
