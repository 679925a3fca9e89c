/*
 * A shop product that Newtonsoft.Json fills through private [JsonProperty] fields, while its
 * public properties are [JsonIgnore] views. The name key and icon come from the object's aspects,
 * and the icon is cached on first read. Items holds entity-id and count pairs for purchase
 * handlers to process. RestoreOptions holds the purchase limits and cooldown. OnUpdateRecieved
 * tells subscribers the model changed.
 */
using System;
using System.Collections.Generic;

using Core;
using Core.Items;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using GALMEZA;

using UnityEngine;


namespace Shop.Data
{
    public class ItemModel : AspectableObject, IProductModel
    {
        public event Action OnUpdate;
        /// <summary>
        /// Immutable pair: its readonly fields are set only in the constructor.
        /// </summary>
        public class ItemContainer
        {
            public readonly string EntityID;
            public readonly int Count;
            public ItemContainer(string entityId, int count)
            {
                EntityID = entityId;
                Count = count;
            }
        }
        /// <summary>
        /// Has no constructor that sets these fields, so their values come only from JSON.
        /// </summary>
        public class RestoreOptions
        {
            [JsonProperty] public readonly int Cooldown;
            [JsonProperty] public readonly int MaxPurchaseCount;
            [JsonProperty] public readonly int PurchasesBeforeCooldown;
        }

        #region Вычисляемые свойства
        [JsonIgnore] public string Category { get { return _category; } }
        [JsonIgnore] public string ID { get { return _id; } }
        [JsonIgnore] public CurrencyType Type { get { return _type; } }
        [JsonIgnore] public string NameKey { get { return this.GetAspect<string>(AspectID.Name); } }
        /// <summary>
        /// Not serialized. Other code fills it after loading.
        /// </summary>
        [JsonIgnore] public string LocalizedName { get; set; }
        [JsonIgnore] public string Value { get { return _price; } set { _price = value; } }
        [JsonIgnore] public bool IsAvailable { get { return _isAvailable; } set { _isAvailable = value; } }
        [JsonIgnore] public Sprite Image
        {
            get
            {
                // Caches the aspect lookup. If the aspect yields null, the lookup runs again on
                // every access.
                if (_cachedImage == null)
                {
                    this.GetAspect(AspectID.iconName, out _cachedImage);
                }

                return _cachedImage;
            }
        }

        [JsonIgnore]
        public IEnumerable<ItemContainer> Items
        {
            get
            {
                // Null if the JSON had no items and AddItem has not been called.
                return _items;
            }
        }

        [JsonIgnore] public string SaleValue { get { return _salePrice; } }
        [JsonIgnore] public string ProductType { get { return _productType; } }

        [JsonIgnore] public RestoreOptions Restore { get { return _restore; } }

        [JsonIgnore] public bool IsDiscountProduct { get { return _isDiscountProduct; } }
        #endregion

        #region Сериализуемые поля ---------------------------------------------------
        [JsonProperty] private string _category;
        [JsonProperty] private string _id;
        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        private CurrencyType _type;
        /// <summary>
        /// Prices are kept as strings, as they appear in the data.
        /// </summary>
        [JsonProperty] private string _price;

        /// <summary>
        /// Not marked for JSON, so it is never saved or loaded.
        /// </summary>
        private Sprite _cachedImage;

        [JsonProperty] private List<ItemContainer> _items;
        [JsonProperty] private string _salePrice;
        [JsonProperty] private string _productType;

        [JsonProperty] private RestoreOptions _restore;

        [JsonProperty] private bool _isAvailable;
        [JsonProperty] private bool _isDiscountProduct;
        #endregion

        #region алгоритмы

        /// <summary>
        /// Creates the list on first use. Duplicates are kept and appended in order.
        /// </summary>
        public void AddItem(ItemContainer newContainer)
        {
            if (_items == null)
            {
                _items = new List<ItemContainer>();
            }
            _items.Add(newContainer);
        }

        public void OnUpdateRecieved()
        {
            // The null check lets this run safely with no subscribers.
            if (OnUpdate != null)
                OnUpdate();
        }
        #endregion
    }
}
