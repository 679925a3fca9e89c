/*
 * Builds the in-app store when constructed: it loads product models from a JSON config, binds each
 * discount to that product list, and creates and initializes a strategy for real money. A purchase
 * picks its strategy by the product's currency type and stores the caller's callback. When the
 * strategy reports back, a successful ItemModel has each of its item containers offered to every
 * handler that accepts it, and then the callback gets the result. Only one purchase callback is
 * held at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Core;
using Shop;
using Shop.Data;
using Shop.Handlers;

using UnityEngine;

/// <summary>
/// The in-app store: products and discounts from the shop config (Resources/Configs/ShopConfig), a strategy per
/// currency to sell them, and the handlers that hand out what a paid product holds.
/// </summary>
public class ShopController
{
    private const string CONFIG_NAME = "ShopConfig";

    /// <summary>
    /// Carries the strategy and whether the store sells at least one of its products.
    /// </summary>
    public event Action<IShopStrategy, bool> OnStrategyInitializeComplete;

    public List<IProductModel> Products { get { return _products; } }

    /// <summary>
    /// The same model objects are passed to each discount's Bind and to the strategy's Init, which
    /// writes prices and availability into them.
    /// </summary>
    private readonly List<IProductModel> _products = new List<IProductModel>();
    private readonly List<DiscountData> _discounts = new List<DiscountData>();
    private readonly Dictionary<CurrencyType, IShopStrategy> _strategies = new Dictionary<CurrencyType, IShopStrategy>();
    /// <summary>
    /// CurrencyHandler is the only handler registered. Every handler whose IsValid accepts an item
    /// receives it, so one item can be handled more than once.
    /// </summary>
    private readonly List<IPurchaseHandler> _handlers = new List<IPurchaseHandler> { new CurrencyHandler() };
    /// <summary>
    /// Holds the callback of the purchase in progress. A new Buy overwrites it, so an earlier
    /// caller still waiting gets no answer.
    /// </summary>
    private Action<IPurchaseResult> _purchaseCallback;

    public ShopController()
    {
        // A missing config leaves the store with no products or discounts, but the in-app strategy
        // is still created.
        ShopConfig config = new JsonDataService<ShopConfig>(CONFIG_NAME).GetData();
        if (config != null)
        {
            if (config.ItemsModels != null)
            {
                _products.AddRange(config.ItemsModels.Cast<IProductModel>());
            }
            if (config.DiscountData != null)
            {
                foreach (DiscountData discount in config.DiscountData)
                {
                    discount.Bind(_products);
                    _discounts.Add(discount);
                }
            }
        }

        var inAppStrategy = new InAppShopStrategy(OnPurchaseComplete);
        _strategies[CurrencyType.Real] = inAppStrategy;
        // InAppShopStrategy.Init calls back before it returns, so this event fires inside the
        // constructor, before outside code can subscribe. IsStrategyInitialized reports the same
        // state afterwards.
        inAppStrategy.Init(_products, isSuccess => RaiseStrategyInitializeComplete(inAppStrategy, isSuccess));
    }

    public static bool CompareModelType(IProductModel model, CurrencyType type)
    {
        // A null model gives false rather than throwing.
        return model != null && model.Type == type;
    }

    /// <summary>
    /// The strategy that sells products of the model's currency; null when none does.
    /// </summary>
    public IShopStrategy GetStrategy(IProductModel model)
    {
        IShopStrategy strategy;
        // A currency with no registered strategy gives null; here that means anything other than
        // Real.
        if (model == null || !_strategies.TryGetValue(model.Type, out strategy))
        {
            return null;
        }
        return strategy;
    }

    public bool IsStrategyInitialized(IProductModel model)
    {
        IShopStrategy strategy = GetStrategy(model);
        return strategy != null && strategy.IsInitialized;
    }

    /// <summary>
    /// The first discount of the config that runs now; null when none does.
    /// </summary>
    public DiscountData GetActualDiscount()
    {
        // When several discounts run at once, their order in the config decides which one is
        // returned.
        return _discounts.FirstOrDefault(d => d.IsAvailable());
    }

    /// <summary>
    /// True while a running discount sells another product in place of the given one.
    /// </summary>
    public bool IsDiscountActive(string productId)
    {
        // Only running discounts count, and they are matched by the ID of their
        // DiscountedProductModel.
        return _discounts.Any(d => d.IsAvailable() && d.DiscountedProductModel.ID == productId);
    }

    public void Buy(IProductModel model, Action<IPurchaseResult> callback)
    {
        IShopStrategy strategy = GetStrategy(model);
        // A refusal is answered synchronously with Error and leaves any callback already stored in
        // place.
        if (strategy == null || !strategy.IsInitialized || !strategy.IsValid(model))
        {
            Debug.Log("ShopController: " + (model == null ? "no product" : model.ID) + " cannot be bought now");
            callback(new PurchaseResult(model, ResultType.Error, PurchaseRedirect.None));
            return;
        }

        // Stored before strategy.Buy, since a strategy may report back before Buy returns, as
        // InAppShopStrategy does when it refuses.
        _purchaseCallback = callback;
        strategy.Buy(model);
    }

    private void OnPurchaseComplete(IProductModel model, ResultType result)
    {
        // Items are handed out only on Success, while the callback below runs for both outcomes.
        if (result == ResultType.Success)
        {
            var itemModel = model as ItemModel;
            if (itemModel != null && itemModel.Items != null)
            {
                foreach (ItemModel.ItemContainer item in itemModel.Items)
                {
                    // For example, a product holding containers A and B gives A to each handler
                    // that accepts A, then gives B to each handler that accepts B.
                    foreach (IPurchaseHandler handler in _handlers.Where(h => h.IsValid(item)))
                    {
                        handler.Handle(item);
                    }
                }
            }
        }

        // Taken and cleared before invoking, so a purchase started from the callback keeps its own
        // callback. Without a stored callback the result is dropped, but any items have already
        // been handed out.
        Action<IPurchaseResult> callback = _purchaseCallback;
        _purchaseCallback = null;
        if (callback != null)
        {
            callback(new PurchaseResult(model, result, PurchaseRedirect.None));
        }
    }

    private void RaiseStrategyInitializeComplete(IShopStrategy strategy, bool isSuccess)
    {
        if (OnStrategyInitializeComplete != null)
        {
            OnStrategyInitializeComplete(strategy, isSuccess);
        }
    }
}
