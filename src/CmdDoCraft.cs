using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A craft as the server runs it: the item record made (itemDataId above 0 once started), the craft,
/// its multiplier, its time and the time already run, and the ingredient records it changed.
/// </summary>
[System.Serializable]
public class CraftInfo
{
    public long itemDataId;
    public int craftId;
    public int multiplier;
    public int craftTime;
    public float currentCraftTime;
    public ItemDataInfo[] items;

    /// <summary>
    /// The last craft of a reply, or null when it has none.
    /// </summary>
    public static CraftInfo Last(CraftInfo[] crafts)
    {
        return crafts != null && crafts.Length > 0 ? crafts[crafts.Length - 1] : null;
    }

    /// <summary>
    /// Stores the craft in the NetworkController craft data.
    /// </summary>
    public void Apply(NetworkController networkController)
    {
        List<GameItems.ItemData> changedItems = new List<GameItems.ItemData>();
        foreach (ItemDataInfo item in items ?? new ItemDataInfo[0])
        {
            changedItems.Add(new GameItems.ItemData { id = item.itemId, count = item.count });
        }

        networkController.ItemDataId = itemDataId;
        networkController.CraftItemId = craftId;
        networkController.CraftMultipier = multiplier;
        networkController.CraftTime = craftTime;
        networkController.CurrentCraftTime = currentCraftTime;
        networkController.ChangedCraftItems = changedItems;
    }
}

public class CmdDoCraft : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public int craftId;
    public int multiplier;

    /// <summary>
    /// Stores the started craft and raises ReadyToStartCraft.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        CraftInfo craft = CraftInfo.Last(ReadData<CraftInfo>(str));
        if (craft == null)
            return false;

        var networkController = NetworkController.Instance;
        craft.Apply(networkController);
        networkController.ReadyToStartCraft = true;
        return true;
    }

    public CmdDoCraft Data(string token, string deviceId, int craftId, int multiplier)
    {
        this.CommandName = "doCraft";
        personToken = token;
        personDeviceId = deviceId;
        this.craftId = craftId;
        this.multiplier = multiplier;

        return this;
    }
}
