using UnityEngine;

public class CmdFinishCraft : CommandProcessor
{
    public string personToken;
    public string personDeviceId;

    /// <summary>
    /// The running craft is finished at once: raises CraftItemSkipped with its craft id. The item
    /// itself comes with the endCraft reply.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        CraftInfo craft = CraftInfo.Last(ReadData<CraftInfo>(str));
        if (craft == null)
            return false;

        var networkController = NetworkController.Instance;
        networkController.SkippedCraftItemId = craft.craftId;
        networkController.CraftItemSkipped = true;
        return true;
    }

    public CmdFinishCraft Data(string token, string deviceId)
    {
        this.CommandName = "finishCraft";
        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
