/*
 * A singleton that waits for content bundles to load, then creates the ShopController, marks
 * itself initialized and raises OnInitialized. Buy passes a product to that controller with
 * OnPurchaseHandler as the callback. The callback logs the outcome and shows a localized tip.
 */
using System;

using Core;
using Core.UI;

using UnityEngine;

namespace Shop
{
    /// <summary>
    /// Контроллер магазина покупок нереального времени
    /// </summary>
    public class InAppController : SingletonMonoBehaviour<InAppController>
    { 
        
        #region Свойства
        public bool IsInitialized {  get { return _isInitialized; } }

        public ShopController ShopManager { get { return _shopManager; } }
        #endregion

        #region исполнительные методы
        
        protected override void OnAwake()
        {
            base.OnAwake();
            // Subscribes when the object wakes, before the bundles finish loading.
            ContentManager.OnBundlesLoaded += new Action(OnBundlesLoadedHandler);
        }
        #endregion

        #region Остальное
        void OnBundlesLoadedHandler()
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // subscription and the handler runs only once.
            ContentManager.OnBundlesLoaded -= new Action(OnBundlesLoadedHandler);     
            
            _shopManager = new ShopController();
            _isInitialized = true;
            OnInitializedRecieved();
        }

        public void Buy(IProductModel model)
        {
            // Requires IsInitialized. _shopManager stays null until the bundles have loaded.
            _shopManager.Buy(model, new Action<IPurchaseResult>(OnPurchaseHandler));
        }
        #endregion


        bool _isInitialized;
        private Action _onInitialized;

        ShopController _shopManager;

        public void OnPurchaseHandler(IPurchaseResult result)
        {
            // Result values other than Success and Error show nothing.
            switch (result.Result)
            {
                case ResultType.Success:
                    Debug.Log(("You have successfully purchased " + result.model.ID));

                    Core.UI.TipsController.Instance.SetTip(Localization.GetTip("Success! Coins bought"), TipType.Simple);

                    break;
                case ResultType.Error:
                    Debug.Log(("You could not purchase " + result.model.ID));

                    Core.UI.TipsController.Instance.SetTip(Localization.GetTip("Something is wrong. Payment canceled."), TipType.Simple);

                    break;
            }
        }

        /// <summary>
        /// Explicit accessors keep the delegate in a field that OnInitializedRecieved can invoke.
        /// Handlers added after initialization are not called for the earlier event.
        /// </summary>
        public event Action OnInitialized
        {
            add
            {
                _onInitialized += value;
            }
            remove
            {
                _onInitialized -= value;
            }
        }

        public void OnInitializedRecieved()
        {
            if (_onInitialized != null)
                _onInitialized();
        }
    }
}
