/*
 * Builds a changeItemsData command carrying a whole array of ItemDataInfo entries with the
 * person's token and device id; ProcessCommand returns true when the reply parses into
 * ChangeItemsInfoView.
 */
using UnityEngine;

[System.Serializable]
public class ChangeItemsInfo
{
  public long itemDataId;
}

[System.Serializable]
public class ChangeItemsInfoView
{
  public string cmd;
  public ChangeItemsInfo[] data;
}

public class CmdChangeItemsData : CommandProcessor
{
  public string personToken;
  public string personDeviceId;
  public ItemDataInfo[] itemDataList;

  public override bool ProcessCommand(string str)
  {
      ChangeItemsInfoView view = JsonUtility.FromJson<ChangeItemsInfoView>(str);
      if (view != null)
      {
        foreach (ChangeItemsInfo data in view.data)
        {
        }
        return true;
      }

    return false;
  }

  public CmdChangeItemsData Data(string token, string deviceId, ItemDataInfo[] items)
  {
      this.CommandName = "changeItemsData";
      personToken = token;
      personDeviceId = deviceId;
      // The array reference is stored, not copied, so changes the caller makes to it before
      // sending show up in the command.
      this.itemDataList = items;
        return this;
  }
    }
