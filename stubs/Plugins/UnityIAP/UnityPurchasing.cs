// Stand-in for Unity IAP (UnityEngine.Purchasing.UnityPurchasing): starts the store with the products of a
// ConfigurationBuilder. There is no store to pay in: initialisation succeeds at once (OnInitialized) with a
// controller whose products are all available, and every purchase answers OnPurchaseFailed with
// PurchaseFailureReason.PaymentDeclined, unless a test said the next purchase is paid
// (EngineHost.PayNextPurchase), which then reaches ProcessPurchase. Callbacks are called inside the call.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener, builder.Products());
            listener.OnInitialized(controller, controller);
        }
    }

    sealed class StoreController : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener;

        public StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !product.availableToPurchase)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
            }
            else if (EngineHost.payNextPurchase)
            {
                EngineHost.payNextPurchase = false;
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
