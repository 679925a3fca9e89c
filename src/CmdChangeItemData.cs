/*
 * Builds a changeItemData command from a GameItems.ItemData and acknowledges the reply;
 * ProcessCommand returns true when the JSON parses into ChangeItemInfoView.
 */
using UnityEngine;

[System.Serializable]
public class ChangeItemInfo
{
  public long itemDataId;
}

[System.Serializable]
public class ChangeItemInfoView
{
  public string cmd;
  public ChangeItemInfo[] data;
}

public class CmdChangeItemData : CommandProcessor
{
  public string personToken;
  public string personDeviceId;
  public long itemDataId;
  public int count;
  public int durability;
  public int placeId;
  public int slot;
  public int itemId;
  public int chestId;
  public int chestExtId;

  public override bool ProcessCommand(string str)
  {
      var networkController = NetworkController.Instance;
      ChangeItemInfoView view = JsonUtility.FromJson<ChangeItemInfoView>(str);
      if (view != null)
      {
        foreach (ChangeItemInfo data in view.data)
        {
        }
        return true;
      }

    return false;
  }

  public CmdChangeItemData Data(string token, string deviceId, GameItems.ItemData itemData)
  {
      this.CommandName = "changeItemData";
      personToken = token;
      personDeviceId = deviceId;
      // Only count and itemId come from itemData, and the other six numeric fields are always sent
      // as 0: an item with id 12 and count 3 yields itemId 12, count 3 and zeros elsewhere.
      this.itemDataId = 0;
      this.count = itemData.count;
      this.durability = 0;
      this.placeId = 0;
      this.slot = 0;
      this.itemId = itemData.id;
      this.chestId = 0;
      this.chestExtId = 0;

      return this;
  }
}
