/*
 * Handles the server's breakCraft reply by copying the parsed item array into a new list, swapping
 * it in as NetworkController's BreakCraftItems and raising ReadyToBreakCraft for whoever reads
 * that list. Data sets the command name and credentials and returns the same instance so the call
 * can be chained.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BreakCraftView
{
  public string cmd;
  public ItemDataInfo[] data;
}

public class CmdBreakCraft : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public override bool ProcessCommand(string str)
    {
        BreakCraftView view = JsonUtility.FromJson<BreakCraftView>(str);
        if (view != null)
        {

            var networkController = NetworkController.Instance;

            List<ItemDataInfo> breakCraftItemList = new List<ItemDataInfo>();
            breakCraftItemList.AddRange(view.data);

            // Clearing before reassigning also empties the old list object, so any code still
            // holding that reference sees zero items.
            networkController.BreakCraftItems.Clear();
            networkController.BreakCraftItems = breakCraftItemList;
            networkController.ReadyToBreakCraft = true;
            return true;
        }

        return false;
    }

    public CmdBreakCraft Data(string token, string deviceId)
    {
        this.CommandName = "breakCraft";

        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
