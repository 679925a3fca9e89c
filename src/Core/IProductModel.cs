/*
 * Contract for a shop product. It exposes identity, a localized name and an image, and a price as
 * strings tagged with a currency type. It also has availability and discount flags, an update
 * event and a method to signal a received update.
 */
using System;
using UnityEngine;

namespace Core
{
    public interface IProductModel
    {
        event Action OnUpdate;
        bool IsAvailable { get; set; }
        string ID { get; }
        string NameKey { get; }
        Sprite Image { get; }
        String Category { get; }
        string Value { get; set; }
        CurrencyType Type { get; }
        String SaleValue { get; }
        string ProductType { get; }
        string LocalizedName { get; set; }
        bool IsDiscountProduct { get; }
        void OnUpdateRecieved();
    }
}
