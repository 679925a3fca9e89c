/*
 * Holds the shop's item models and discount data in public lists that deserialization fills.
 */
using System.Collections.Generic;

using Core;
using Core.UI;

using UnityEngine;

namespace Shop
{
    public class ShopConfig
    {
        #region Сериализуемые поля
        public List<Data.ItemModel> ItemsModels;
        public List<DiscountData> DiscountData;
        #endregion
    }
}
