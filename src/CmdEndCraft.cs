using UnityEngine;

/// <summary>
/// Not sent: registered to take the message the server sends when a craft ends.
/// </summary>
public class CmdEndCraft : CommandProcessor
{
    /// <summary>
    /// Stores the crafted item record and raises ItemCrafted.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        ItemDataInfo[] items = ReadData<ItemDataInfo>(str);
        if (items == null || items.Length == 0)
            return false;

        var networkController = NetworkController.Instance;
        networkController.CraftedItem = items[items.Length - 1];
        networkController.ItemCrafted = true;
        return true;
    }

    public CmdEndCraft Data()
    {
        this.CommandName = "endCraft";

        return this;
    }
}
