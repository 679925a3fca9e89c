/*
 * Builds a changeAccountInfo command carrying token, device id and optional password, e-mail,
 * phone, uid and money values. ProcessCommand reports true when the reply parses into
 * ChangeAccountInfoView and false when no object results.
 */
using UnityEngine;

[System.Serializable]
public class ChangeAccountInfoView
{
  public string cmd;
  public ChangeAccountInfo[] data;
}

public class CmdChangeAccountInfo: CommandProcessor
{
  //данные входящие
  public string accountToken;
  public string accountDeviceId;
  public string accountPassword;
  public string accountEMail;
  public string accountPhone;
  public string accountUid;
  public float accountMoney;

  public override bool ProcessCommand(string str)
  {
    ChangeAccountInfoView view = JsonUtility.FromJson<ChangeAccountInfoView>(str);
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

  /// <summary>
  /// Any optional argument left out is sent as an empty string or 0f, so a call with only token and
  /// device id still fills all seven fields.
  /// </summary>
  public CmdChangeAccountInfo Data(string accToken, string accDeviceId, string accPassword = "", string accEMail = "", string accPhone = "", string accUid = "", float accMoney = 0f)
  {
      this.CommandName = "changeAccountInfo";
      this.accountToken = accToken;
      this.accountDeviceId = accDeviceId;
      this.accountPassword = accPassword;
      this.accountEMail = accEMail;
      this.accountPhone = accPhone;
      this.accountUid = accUid;
      this.accountMoney = accMoney;

      return this;
  }
}
