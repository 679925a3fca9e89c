/*
 * Sale button that stays visible only for a limited time, 60 seconds by default. Once a discount
 * exists and the game is not new, it shows itself and starts the once-per-second timer check.
 * Clicking it opens the shop's coins tab through the backpack and store buttons instead of a local
 * view.
 */
namespace GALMEZA.StoreSale.UI
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using Shop;

    public class TimedSaleButton : ShowSaleButton
    {
        [SerializeField] private Button _backpackButton;
        [SerializeField] private Button _storeButton;
        [SerializeField] private GameUI.Shop.GameShopUIController _shopUIController;
        private IEnumerator _showButton;
        [SerializeField] private float _showTimeInSeconds = 60;

        public void ShowButton()
        {
            if (_discountData == null) return;
            if (!_discountData.IsAvailable()) return;
            gameObject.SetActive(true);
            if (_showButton != null)
            {
                // Stopping the running coroutine restarts the countdown, so each call gives a full
                // _showTimeInSeconds of visibility instead of hiding at the earlier deadline.
                StopCoroutine(_showButton);
            }

            _showButton = ShowButtonCoroutine();
            StartCoroutine(_showButton);
        }

        private IEnumerator ShowButtonCoroutine()
        {
            yield return new WaitForSeconds(this._showTimeInSeconds);
            gameObject.SetActive(false);
        }

        protected override void OnInAppControllerInitialized()
        {
            _shopController = InAppController.Instance.ShopManager;
            _discountData = _shopController.GetActualDiscount();
            if (_discountData == null)
            {
                gameObject.SetActive(false);
                return;
            }

            if (MySingleton.isNewGame == false)
            {
                ShowButton();
                InvokeRepeating("CheckTime", 0f, 1f);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public override void BtnShow()
        {
            // Simulated clicks open the backpack and then the store, so the shop controller exists
            // before its tab is set.
            this._backpackButton.onClick.Invoke();
            this._storeButton.onClick.Invoke();
            this._shopUIController.SetTab(GameUI.Shop.GameShopUIController.ShopTabType.Coins);
            this._shopUIController.ScrollToHeader(this._shopUIController.CoinsContentView);
            gameObject.SetActive(false);
        }
    }
}
