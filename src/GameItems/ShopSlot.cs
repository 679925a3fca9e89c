/*
 * A shop entry that sells the slot's single item for a fixed price, paid from the shared wallet.
 */
using UnityEngine.UI;

namespace GameItems
{
    public class ShopSlot : BaseSlot
    {
        public int price;
        public Image itemImage;
        public Text priceText;

        public override void SetActive()
        {
        }

        /// <summary>
        /// Funds are checked before anything changes. On success the purchase is logged as a
        /// transaction, items[0] is added with its count, and only then is the price deducted.
        /// </summary>
        public void BuyThis()
        {
            if (Wallet.Instance.CanBuy(price))
            {
                SA.Analytics.Google.Manager.Client.SendTransactionHit(items[0].id.ToString(), "items", price.ToString(), 0, 0, 0);

                InventoryDB.inventoryDB.AddItem(items[0].id, items[0].count, true);
                Wallet.Instance.Buy(price);
            }
            else
            {
                ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.NotEnoughtMoney);
            }
        }
    }
}
