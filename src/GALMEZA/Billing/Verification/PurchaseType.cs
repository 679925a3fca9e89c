/*
 * Byte-backed purchase kind: NonConsumable is 0, Consumable is 1 and Subscription is 2.
 */
namespace GALMEZA.Billing.Verification
{
    public enum PurchaseType : byte
    {
        NonConsumable,
        Consumable,
        Subscription,
    }
}
