/*
 * Builds and acknowledges a changeAccountBan command: Data stores token, device id, ban flag and
 * ban window, and ProcessCommand returns true once the reply parses into ChangeAccountBanInfo,
 * false when no object results.
 */
using UnityEngine;

[System.Serializable]
public class ChangeAccountBanInfo
{
  public string cmd;
  public ChangeAccountInfo[] data;
}

public class CmdChangeAccountBan : CommandProcessor
{
  //данные входящие
  public string accountToken;
  public string accountDeviceId;
  public short accountIsBanned;
  public long accountBanBegin;
  public long accountBanEnd;

  public override bool ProcessCommand(string str)
  {
    ChangeAccountBanInfo view = JsonUtility.FromJson<ChangeAccountBanInfo>(str);
    var networkController = NetworkController.Instance;
    if (view != null)
    {
      foreach (ChangeAccountInfo data in view.data)
      {
      }
      return true;
    }

    return false;
  }

  public CmdChangeAccountBan Data(string accToken, string accDeviceId, bool accIsBanned = false , long accBanBegin = 0, long accBanEnd = 0)
  {
      this.CommandName = "changeAccountBan";
      this.accountToken = accToken;
      this.accountDeviceId = accDeviceId;
      // The flag travels as a short, not a bool: false becomes 1 and true becomes 2, so a call
      // with all defaults sends 1 with begin and end both 0.
      this.accountIsBanned = (short)(accIsBanned == false ? 1 : 2);
      this.accountBanBegin = accBanBegin;
      this.accountBanEnd = accBanEnd;

      return this;
  }
}
