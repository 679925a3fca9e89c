/*
 * Sale button that waits for the in-app controller to be ready and then fetches the current
 * discount. If a discount exists, it ticks once per second to refresh its countdown text and hides
 * itself once the discount is no longer available. Subclasses override both the initialization
 * handler and the click handler.
 */
namespace GALMEZA.StoreSale.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using Shop;

    public class ShowSaleButton : MonoBehaviour
    {
        [SerializeField] protected GameObject _view = null;
        [SerializeField] protected RectTransform _contentRoot;
        protected DiscountData _discountData;
        protected ShopController _shopController;
        [SerializeField] protected Text _timer;
        [SerializeField] protected bool _enableIfConfigAvailable = false;
        protected IShopStrategy _inAppShop;

        private void Start()
        {
            if (InAppController.Instance.IsInitialized)
            {
                OnInAppControllerInitialized();
            }
            else
            {
                // Subscribes only when the controller is not yet ready, so the handler runs once
                // either way; OnDestroy removes the subscription in both cases.
                InAppController.Instance.OnInitialized += OnInAppControllerInitialized;
            }
        }

        private void OnDestroy()
        {
            InAppController.Instance.OnInitialized -= OnInAppControllerInitialized;
        }

        protected virtual void OnInAppControllerInitialized()
        {
            _shopController = InAppController.Instance.ShopManager;
            _discountData = _shopController.GetActualDiscount();
            if (_discountData == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // CheckTime runs now and then every second, and relies on _discountData being
            // non-null, which the early return above ensures.
            InvokeRepeating("CheckTime", 0f, 1f);
        }

        private void CheckTime()
        {
            if (!_discountData.IsAvailable())
            {
                gameObject.SetActive(false);
            }
            else if (_enableIfConfigAvailable && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            _timer.text = DiscountData.GetFormattedTimer(_discountData.GetTimeToEnd());
        }

        public virtual void BtnShow()
        {
            _view.SetActive(true);
            _contentRoot.localPosition = Vector2.zero;
        }
    }
}
