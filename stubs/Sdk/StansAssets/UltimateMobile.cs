// Stand-in for Stan's Assets Ultimate Mobile in-app purchases (UM_*) and Google Play billing templates: the store answers unpaid, a purchase fails and nothing is owned.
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
    // Owned products: only a successful purchase would add one, and the stand-in's purchases fail.
    readonly HashSet<string> owned = new HashSet<string>();

    public event Action<UM_PurchaseResult> OnPurchaseFinished = delegate { };

    public bool IsProductPurchased(string productId) { return productId != null && owned.Contains(productId); }
    public bool IsProductPurchased(UM_InAppProduct product) { return product != null && IsProductPurchased(product.id); }

    public void Purchase(string productId)
    {
        Debug.Log("[UM_InApp] purchase of " + productId + " failed: store answers unpaid");
        UM_InAppProduct product = UM_InAppPurchaseManager.GetProductById(productId) ?? new UM_InAppProduct { id = productId };
        OnPurchaseFinished(new UM_PurchaseResult { product = product, isSuccess = false });
    }
}

public static class UM_InAppPurchaseManager
{
    static readonly UM_InAppClient s_client = new UM_InAppClient();

    // Host-facing (stands in for the products listed in the plugin's settings asset): the catalogue GetProductById reads.
    public static readonly List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();

    public static UM_InAppClient Client { get { return s_client; } }

    public static UM_InAppProduct GetProductById(string id)
    {
        return InAppProducts.Find(p => p.id == id);
    }
}
