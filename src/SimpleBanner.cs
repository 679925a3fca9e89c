/*
 * Controls the sale banner in the main menu. Show activates the banner only when the shop manager
 * exists, it has a current discount, that discount is available and its product's strategy is
 * initialized. It then initializes the offer item inside the banner with that discount. A static
 * flag lets other code ask for the banner to be shown the next time this object is enabled.
 */
using GALMEZA.Patterns;
using Shop;
using UnityEngine;
using UnityEngine.UI;
using Core;

/// <summary>
/// Simple banner.
/// It is the banner with sales in the main menu.
/// </summary>
public class SimpleBanner : Singleton<SimpleBanner>
{
    public GameObject banner; 

    /// <summary>
    /// Static, so the request is kept across instances until OnEnable uses it.
    /// </summary>
    private static bool _showAfterExitInMenu;

    public void Show()
    {
        ShopController manager = InAppController.Instance.ShopManager;
        if (manager == null)
        {
            // A failed check returns without touching the banner, so a banner that is already
            // visible stays visible.
            return;
        }
        DiscountData discount = manager.GetActualDiscount();
        if (discount == null)
        {
            return;
        }
        if (!discount.IsAvailable())
        {
            return;
        }
        if (!manager.IsStrategyInitialized(discount.DiscountProductModel))
        {
            return;
        }

        banner.SetActive(true);
        // The banner is activated first because GetComponentInChildren skips inactive objects by
        // default.
        OfferBillingItem item = banner.GetComponentInChildren<OfferBillingItem>();
        item.Init(discount);
    }

    public void ShowAfterExit(bool state)
    {
        _showAfterExitInMenu = state;
    }

    void OnEnable()
    {
        if (_showAfterExitInMenu)
        {
            Show();
            // Cleared after a single attempt, even when one of the checks in Show stopped the
            // banner from appearing.
            ShowAfterExit(false);
        }
    }
}
