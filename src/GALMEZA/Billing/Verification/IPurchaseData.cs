/*
 * A purchase record for verification, holding the payment ID, email, token, product, a store flag
 * and the type. It serializes to bytes under a given application ID.
 */
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    public interface IPurchaseData
    {
        long PaymentID { get; set; }
        string Email { get; }
        string Token { get;}
        string ProductID { get; }
        bool IsPurchasedByStore { get; }
        PurchaseType Type { get; }

        byte[] ToBytes(byte applicationID);
    }
}
