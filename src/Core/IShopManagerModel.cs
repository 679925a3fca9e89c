/*
 * Shop contract: product and category lists, events for purchases, updates and removals, buying
 * with a result callback, and a per-product purchase strategy.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    public interface IShopManagerModel
    {
        event Action<IPurchaseResult> OnPurchase;
        event Action<IProductModel> OnUpdate;
        event Action<IProductModel> OnRemove;
        List<IProductModel> Products { get; }
        List<string> Categories { get; }

        void Buy(IProductModel model, Action<IPurchaseResult> callback);

        Shop.IShopStrategy GetStrategy(IProductModel model);
    }
}
