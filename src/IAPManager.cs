/*
 * Registers each product ID as a non-consumable Google Play product with Unity Purchasing, then
 * hands every owned or newly bought product to LevelSelector.Instance.Fulfill. Only the first
 * instance initializes purchasing, and BuyProductID works only after OnInitialized has stored the
 * controller and extensions.
 */
using UnityEngine;
using UnityEngine.Purchasing;


public class IAPManager : MonoBehaviour, IStoreListener
{
    private IStoreController controller;
    private IExtensionProvider extensions;

    public static IAPManager Instance;

    string[] productIds = {
        "com.map.package"
    };

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            // Returning here keeps a destroyed duplicate from starting a second Unity Purchasing
            // initialization.
            return;
        }


        var  builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for(int i = 0; i < productIds.Length; i++)
        {
            builder.AddProduct(productIds[i], ProductType.NonConsumable,
                                     new IDs
                                     {
                                         { productIds[i], GooglePlay.Name }
                                     });
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;

        // Products that already carry a receipt are fulfilled again at startup, so earlier
        // purchases are restored on each launch.
        for(int i = 0; i < this.controller.products.all.Length; i++)
        {
            if (this.controller.products.all[i].hasReceipt)
            {
                LevelSelector.Instance.Fulfill(this.controller.products.all[i]);
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {

    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        LevelSelector.Instance.Fulfill(e.purchasedProduct);
        // Complete tells Unity Purchasing the purchase is handled, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        // A duplicate transaction means the product is already owned, so it is fulfilled as if
        // just bought.
        if (reason == PurchaseFailureReason.DuplicateTransaction)
        {
            LevelSelector.Instance.Fulfill(product);
        }


    }

    private bool IsInitialized()
    {
        // Both fields are set only in OnInitialized; after OnInitializeFailed they stay null and
        // every purchase attempt is logged and skipped.
        return controller != null && extensions != null;
    }

    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = controller.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                controller.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
}
