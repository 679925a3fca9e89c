/*
 * Builds a changeHp command naming an object by type and id with its new hp, plus the person's
 * token and device id. ProcessCommand returns true when the reply parses into ChangeHPView,
 * otherwise false.
 */
using UnityEngine;

[System.Serializable]
public class ChangeHPView
{
  public string cmd;
  public ObjectInfo[] data;
}

public class CmdChangeHP : CommandProcessor
{
  public string personToken;
  public string personDeviceId;
    public float hp;
    public short objectType;
    public long objectId;

    public override bool ProcessCommand(string str)
    {
      var networkController = NetworkController.Instance;
      ChangeHPView view = JsonUtility.FromJson<ChangeHPView>(str);
      if (view != null)
      {
        foreach (ObjectInfo info in view.data)
        {
        }
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns this so the command can be filled and passed on in one expression.
    /// </summary>
    public CmdChangeHP Data(string token, string deviceId, float hp, short objectType, long objectId)
    {
        this.CommandName = "changeHp";

        personToken = token;
        personDeviceId = deviceId;
        this.hp = hp;
        this.objectType = objectType;
        this.objectId = objectId;

        return this;
    }
}
