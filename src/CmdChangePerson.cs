/*
 * Builds a changePerson command carrying a person's user id, gender, skin colour, account id, ban
 * value, device id, last IP, room id and name. ProcessCommand returns true when the reply parses
 * into ChangePersonView and false when no object results.
 */
using UnityEngine;

[System.Serializable]
public class ChangePersonView
{
  public string cmd;
  public PersonInfo[] data;
}

public class CmdChangePerson : CommandProcessor
{
  public int userId;
  public int gender;
  public string skincolor;
  public int accountId;
  public int isBan;
  public string deviceId;
  public string lastIP;
  public int roomId;
  public string userName;


  public override bool ProcessCommand(string str)
  {
      var networkController = NetworkController.Instance;
      ChangePersonView view = JsonUtility.FromJson<ChangePersonView>(str);
      if (view != null)
      {

        foreach (PersonInfo data in view.data)
        {

        }

        return true;
      }

      return false;
  }

  public CmdChangePerson Data(int userId, int gender, string skinColor, int accountId, int isBan , string deviceId , string lastIP , int roomId , string userName)
  {
    this.CommandName = "changePerson";
    this.userId = userId;
    this.gender = gender;
    // The skinColor parameter lands in the lower-case field skincolor, so code reading the value
    // must use that name.
    this.skincolor = skinColor;
    this.accountId = accountId;
    this.isBan = isBan;
    this.deviceId = deviceId;
    this.lastIP = lastIP;
    this.roomId = roomId;
    this.userName = userName;

      return this;
  }
}
