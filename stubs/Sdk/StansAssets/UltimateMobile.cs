// Stand-in for Stan's Assets Ultimate Mobile in-app purchases (UM_*) and Google Play billing templates: the store answers unpaid, a purchase fails and nothing is owned (only a payment set by test code pays).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UM_InAppProduct
{
    public string id;
    public string DisplayName;
    public string Description;
    public Texture2D Texture;
    public bool IsConsumable;
    public string LocalizedPrice;
    // No store details are loaded, so the title is the product's display name.
    public string Title { get { return DisplayName; } }
}

public class GooglePurchaseTemplate
{
    public string Token;
}

public class UM_PurchaseResult
{
    public UM_InAppProduct product;
    public bool isSuccess;
    public GooglePurchaseTemplate Google_PurchaseInfo;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string Title;
    public string Description;
    public string LocalizedPrice;
    public Texture2D Texture;
}

public class UM_InAppClient
{
    // Owned products: only a paid purchase of a product that is not consumed adds one.
    readonly HashSet<string> owned = new HashSet<string>();

    // Host-facing (not the plugin's API): the payment a purchase goes through, product id -> paid. None is set, so every
    // purchase is unpaid; only test code sets one.
    public Func<string, bool> Payment;

    public event Action<UM_PurchaseResult> OnPurchaseFinished = delegate { };

    public bool IsProductPurchased(string productId) { return productId != null && owned.Contains(productId); }
    public bool IsProductPurchased(UM_InAppProduct product) { return product != null && IsProductPurchased(product.id); }

    public void Purchase(string productId)
    {
        UM_InAppProduct product = UM_InAppPurchaseManager.GetProductById(productId) ?? new UM_InAppProduct { id = productId };
        bool paid = Payment != null && Payment(productId);
        Debug.Log("[UM_InApp] purchase of " + productId + (paid ? " paid" : " failed: store answers unpaid"));
        if (paid && !product.IsConsumable) owned.Add(productId);
        // a paid purchase comes with its Google Play purchase token, one a purchase
        OnPurchaseFinished(new UM_PurchaseResult { product = product, isSuccess = paid,
            Google_PurchaseInfo = paid ? new GooglePurchaseTemplate { Token = Guid.NewGuid().ToString("N") } : null });
    }
}

public static class UM_InAppPurchaseManager
{
    static readonly UM_InAppClient s_client = new UM_InAppClient();

    static List<UM_InAppProduct> s_products;

    // The products listed in the plugin's settings asset, here the JSON list Resources/InAppProducts.txt.
    public static List<UM_InAppProduct> InAppProducts
    {
        get
        {
            if (s_products == null)
            {
                TextAsset settings = Resources.Load<TextAsset>("InAppProducts");
                s_products = settings == null ? new List<UM_InAppProduct>() : Newtonsoft.Json.JsonConvert.DeserializeObject<List<UM_InAppProduct>>(settings.text);
            }
            return s_products;
        }
    }

    public static UM_InAppClient Client { get { return s_client; } }

    public static UM_InAppProduct GetProductById(string id)
    {
        return InAppProducts.Find(p => p.id == id);
    }
}
