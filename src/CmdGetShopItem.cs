/*
 * Sends getShopItem for the person, replaces NetworkController.ShopList with the resources of the
 * reply, then sets ShopListReady.
 */
using System.Collections.Generic;
using UnityEngine;

public class CmdGetShopItem : CommandProcessor
{
    public string personToken;
    public string personDeviceId;

    /// <summary>
    /// Replaces NetworkController.ShopList with the reply and raises ShopListReady.
    /// </summary>
    public override bool ProcessCommand(string str)
    {
        BalanceManager.Resource[] items = ReadData<BalanceManager.Resource>(str);
        if (items == null)
            return false;

        var networkController = NetworkController.Instance;
        // A fresh list is built from the array, so earlier shop entries are dropped. An empty data
        // array yields an empty list and still counts as success.
        networkController.ShopList = new List<BalanceManager.Resource>(items);
        networkController.ShopListReady = true;
        return true;
    }

    public CmdGetShopItem Data(string token, string deviceId)
    {
        this.CommandName = "getShopItem";
        personToken = token;
        personDeviceId = deviceId;

        return this;
    }
}
