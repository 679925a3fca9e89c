using UnityEngine;

/// <summary>
/// The person (the player's character) of an account, as the person replies give it.
/// </summary>
[System.Serializable]
public class PersonInfo
{
    public long personId;
    public long accountId;
    public string personName;
}
