/*
 * A shop strategy that reports readiness, buys a product model and checks whether a model is
 * valid.
 */
using UnityEngine;
using Core;
using Shop.Data;

namespace Shop
{
    public interface IShopStrategy
    {
        bool IsInitialized { get; }
        void Buy(IProductModel model);
        bool IsValid(IProductModel model);
    }
}
