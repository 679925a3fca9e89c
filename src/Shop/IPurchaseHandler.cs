/*
 * A purchase handler for an item container: IsValid answers a bool for the item, and Handle
 * processes it.
 */
using Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using GALMEZA.Billing.Verification;
using Shop.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Shop
{
    public interface IPurchaseHandler
    {
        void Handle(ItemModel.ItemContainer item);
        bool IsValid(ItemModel.ItemContainer item);
    }
}
