using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's side of Unity IAP. Sells the coin packs (consumable) and the unique items of the
/// catalogue (non-consumable, product id = item name). Whoever buys sets OnPurchase and OnPurchaFail
/// before BuyItem; OnPurchase is called only when the store has processed a paid purchase.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public delegate void PurchaseCallback(string productId, object userObj);
    public delegate void PurchaseFailCallback();

    public const string elmetra15 = "elmetra15";
    public const string elmetra25 = "elmetra25";
    public const string elmetra50 = "elmetra50";

    public PurchaseCallback OnPurchase;
    public PurchaseFailCallback OnPurchaFail;
    /// <summary>
    /// Handed back to OnPurchase with the product id.
    /// </summary>
    public object PurchasedUserObj;

    IStoreController storeController;

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(elmetra15, ProductType.Consumable);
        builder.AddProduct(elmetra25, ProductType.Consumable);
        builder.AddProduct(elmetra50, ProductType.Consumable);

        UnityShop shop = FindObjectOfType<UnityShop>();
        if (shop != null)
        {
            foreach (ShopItem item in shop.MyShopInventary.Items)
            {
                if (item.Unique)
                {
                    builder.AddProduct(item.Name, ProductType.NonConsumable);
                }
            }
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// The store product, or null while the store is not initialized or does not sell it.
    /// </summary>
    public Product GetProduct(string productId)
    {
        if (storeController == null)
            return null;

        return storeController.products.WithID(productId);
    }

    /// <summary>
    /// Starts the store purchase; OnPurchaFail is called if it cannot start.
    /// </summary>
    public void BuyItem(string productId)
    {
        Product product = GetProduct(productId);
        if (product != null && product.availableToPurchase)
        {
            Debug.Log("Purchasing product: " + productId);
            storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("BuyItem: FAIL. Not purchasing product " + productId + ", either it is not found, not available or the store is not initialized.");
            if (OnPurchaFail != null)
                OnPurchaFail();
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("ProcessPurchase: PASS. Product: " + args.purchasedProduct.definition.id);
        if (OnPurchase != null)
            OnPurchase(args.purchasedProduct.definition.id, PurchasedUserObj);

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: FAIL. Product: " + product.definition.id + ", PurchaseFailureReason: " + failureReason);
        if (OnPurchaFail != null)
            OnPurchaFail();
    }
}
