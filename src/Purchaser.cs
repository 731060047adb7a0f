using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

/// <summary>
/// Listener for Unity IAP. Store callbacks arrive through the IStoreListener methods at the end of
/// the class.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public static Purchaser Instance
    {
        get;
        set;
    }

    /// <summary>
    /// These IDs must match the products configured in the store. The ads-free item is
    /// non-consumable and the coin packs are consumable.
    /// </summary>
    public static string PRODUCT_ADS_FREE = "ads_free_stackfall";
    public static string PRODUCT_10000_COINS = "pack_1_stackfall";
    public static string PRODUCT_15000_COINS = "pack_2_stackfall";
    public static string PRODUCT_20000_COINS = "pack_3_stackfall";
    public static string PRODUCT_25000_COINS = "pack_4_stackfall";
    public static string PRODUCT_50000_COINS = "pack_5_stackfall";
    public GameObject RestoreDialog;
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";
    // Reference to the Purchasing system.
    private static IStoreController m_StoreController;
    /// <summary>
    /// Static, so a controller obtained once stays available to any later instance. Start skips
    /// initialization when it is already set.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider;

    private void Awake()
    {
        Purchaser.Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        // If we havent set up the Unity Purchasing
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Products must be registered before Initialize. The result arrives asynchronously in
        // OnInitialized or OnInitializeFailed.
        ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        configurationBuilder.AddProduct(PRODUCT_ADS_FREE, ProductType.NonConsumable);
        configurationBuilder.AddProduct(PRODUCT_10000_COINS, ProductType.Consumable);
        configurationBuilder.AddProduct(PRODUCT_15000_COINS, ProductType.Consumable);
        configurationBuilder.AddProduct(PRODUCT_20000_COINS, ProductType.Consumable);
        configurationBuilder.AddProduct(PRODUCT_25000_COINS, ProductType.Consumable);
        configurationBuilder.AddProduct(PRODUCT_50000_COINS, ProductType.Consumable);
        // Init the Purchasing
        UnityPurchasing.Initialize(this, configurationBuilder);
    }

    private bool IsInitialized()
    {
        // If the store controller and extentions provider are setup
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
	
	public void BuyAdFree()
	{
		BuyProductID(PRODUCT_ADS_FREE);
	}
    public void Buy10000Coins()
    {
        BuyProductID(PRODUCT_10000_COINS);
    }
    public void Buy15000Coins()
    {
        BuyProductID(PRODUCT_15000_COINS);
    }

    public void Buy20000Coins()
    {
        BuyProductID(PRODUCT_20000_COINS);
    }

    public void Buy25000Coins()
    {
        BuyProductID(PRODUCT_25000_COINS);
    }

    public void Buy50000Coins()
    {
        BuyProductID(PRODUCT_50000_COINS);
    }

    public void BuyNonConsumable()
    {
    }

    public void BuySubscription()
    {
    }

    /// <summary>
    /// Failures here are only logged. The caller gets no result, and a successful purchase is
    /// credited later in ProcessPurchase.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // Restoring needs the extension provider, which only exists after OnInitialized.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The restore dialog only shows when the store reports success. Restored items
                // themselves are delivered through ProcessPurchase.
                if (result)
                    RestoreDialog.SetActive(true);
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  - IStoreListener - 

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// After a failure the controller stays null, so every buy and restore call logs and returns.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Coin packs add to the stored TOTAL_POINTS total: 1200 points plus the 15000 pack gives
    /// 16200. PointsController is then asked to refresh. Ads-free is stored as the string "1".
    /// Returning Complete tells the store the purchase is finished, so all crediting must happen
    /// before the return.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_ADS_FREE, System.StringComparison.Ordinal))
        {
            PlayerPrefs.SetString(Prefences.ADS_FREE, "1");
        }
        else if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_10000_COINS, System.StringComparison.Ordinal))
        {
            int cur_points = PlayerPrefs.GetInt(Prefences.TOTAL_POINTS) + 10000;
            PlayerPrefs.SetInt(Prefences.TOTAL_POINTS, cur_points);
            PointsController.Instance.UpdatePoints();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_15000_COINS, System.StringComparison.Ordinal))
        {
            int cur_points = PlayerPrefs.GetInt(Prefences.TOTAL_POINTS) + 15000;
            PlayerPrefs.SetInt(Prefences.TOTAL_POINTS, cur_points);
            PointsController.Instance.UpdatePoints();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_20000_COINS, System.StringComparison.Ordinal))
        {
            int cur_points = PlayerPrefs.GetInt(Prefences.TOTAL_POINTS) + 20000;
            PlayerPrefs.SetInt(Prefences.TOTAL_POINTS, cur_points);
            PointsController.Instance.UpdatePoints();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_25000_COINS, System.StringComparison.Ordinal))
        {
            int cur_points = PlayerPrefs.GetInt(Prefences.TOTAL_POINTS) + 25000;
            PlayerPrefs.SetInt(Prefences.TOTAL_POINTS, cur_points);
            PointsController.Instance.UpdatePoints();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_50000_COINS, System.StringComparison.Ordinal))
        {
            int cur_points = PlayerPrefs.GetInt(Prefences.TOTAL_POINTS) + 50000;
            PlayerPrefs.SetInt(Prefences.TOTAL_POINTS, cur_points);
            PointsController.Instance.UpdatePoints();
        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch.
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Only logged. The store ID is printed rather than the product ID.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
