/*
 * Parses a changeAccount reply and writes each returned account id into NetworkController's
 * AccountInfo, so with several entries the last one wins: ids 5 then 9 leave 9. locked is true
 * only while this runs, and the method returns true whether or not parsing produced an object.
 */
using UnityEngine;

[System.Serializable]
public class ChangeAccountView
{
  public string cmd;
  public ChangeAccountInfo[] data = new ChangeAccountInfo[] { };
}

[System.Serializable]
public class ChangeAccountInfo
{
  public int accountId;
}

public class CmdChangeAccount : CommandProcessor
{
    public int accountId;
    public string deviceId;
    public string accountName;
    public string externalId;
    /// <summary>
    /// NonSerialized keeps this processing flag out of any serialization of the command.
    /// </summary>
    [System.NonSerialized]
    public bool locked;

    public override bool ProcessCommand(string str)
    {
      locked = true;
      var networkController = NetworkController.Instance;
      ChangeAccountView view = JsonUtility.FromJson<ChangeAccountView>(str);
      if (view != null)
      {
        foreach(ChangeAccountInfo info in view.data)
        {
          networkController.AccountInfo.accountId = info.accountId;
        }
      }
        locked = false;
    return true;
    }

    public CmdChangeAccount Data(string deviceId, string userName, string externalId)
    {
        this.CommandName = "changeAccount";
        this.deviceId = deviceId;
        this.accountName = userName;
        this.externalId = externalId;

        return this;
    }
}
