/*
 * Connects product models priced in real money to the app store's purchase client. Init matches
 * each model to a store product, copies the store's localized price and marks models the store
 * lacks as unavailable. Buy starts a purchase for one model, and the client's finish event is
 * routed to the owner's callback. The pending model is what ties the single outstanding purchase
 * to the store's answer. Buy reports an error for every model until Init has run.
 */
using System;
using System.Collections.Generic;

using Core;

using UnityEngine;

namespace Shop
{
    /// <summary>
    /// Sells the real-money products through the app store (UM_InAppPurchaseManager).
    /// </summary>
    public class InAppShopStrategy : IShopStrategy
    {
        /// <summary>
        /// Called with Error when Buy refuses a model, and with the store's outcome when a matching
        /// purchase finishes.
        /// </summary>
        private readonly Action<IProductModel, ResultType> _onPurchase;
        /// <summary>
        /// Holds the one purchase awaiting the store's answer. A second Buy before that answer
        /// replaces it, so only the later product's answer is passed on.
        /// </summary>
        private IProductModel _pendingModel;

        public bool IsInitialized { get; private set; }

        /// <param name="onPurchase">gets each bought product with the store's answer</param>
        public InAppShopStrategy(Action<IProductModel, ResultType> onPurchase)
        {
            _onPurchase = onPurchase;
            // Subscribed in the constructor, so answers can arrive before Init. They are dropped
            // while no purchase is pending.
            UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFinished;
        }

        /// <summary>
        /// Takes the store's price for each real-money product and hides those the store does not sell.
        /// The callback gets true when the store sells at least one of them.
        /// </summary>
        public void Init(List<IProductModel> models, Action<bool> callback)
        {
            bool isAnyFound = false;
            foreach (IProductModel model in models)
            {
                // Models bought with other currencies are skipped entirely and get no update
                // notification.
                if (model.Type != CurrencyType.Real)
                {
                    continue;
                }

                UM_InAppProduct product = UM_InAppPurchaseManager.GetProductById(model.ID);
                // This line can only turn availability off: a model already unavailable stays so
                // even if the store sells it.
                model.IsAvailable = model.IsAvailable && product != null;
                if (product != null)
                {
                    isAnyFound = true;
                    // An empty store price keeps the model's existing Value.
                    if (!string.IsNullOrEmpty(product.LocalizedPrice))
                    {
                        model.Value = product.LocalizedPrice;
                    }
                }
                // Called for every real-money model, whether the store knows it or not.
                model.OnUpdateRecieved();
            }

            // Set even when nothing was found. Buy then refuses each model through IsValid rather
            // than through the initialized check.
            IsInitialized = true;
            callback(isAnyFound);
        }

        public bool IsValid(IProductModel model)
        {
            // The store is asked again on every call, so the product must still be known to it at
            // purchase time.
            return model != null && model.Type == CurrencyType.Real && UM_InAppPurchaseManager.GetProductById(model.ID) != null;
        }

        public void Buy(IProductModel model)
        {
            if (!IsInitialized || !IsValid(model))
            {
                // A refusal is reported synchronously, before Buy returns, and no purchase becomes
                // pending.
                _onPurchase(model, ResultType.Error);
                return;
            }

            _pendingModel = model;
            UM_InAppPurchaseManager.Client.Purchase(model.ID);
        }

        private void OnPurchaseFinished(UM_PurchaseResult result)
        {
            // Answers for another product, or arriving with nothing pending, are ignored, and the
            // pending purchase keeps waiting.
            if (_pendingModel == null || result.product == null || result.product.id != _pendingModel.ID)
            {
                return;
            }

            IProductModel model = _pendingModel;
            // Cleared before the callback runs, so a Buy made from inside the callback can set a
            // new pending model.
            _pendingModel = null;
            Debug.Log("Store purchase of " + model.ID + (result.isSuccess ? " paid" : " not paid"));
            _onPurchase(model, result.isSuccess ? ResultType.Success : ResultType.Error);
        }
    }
}
