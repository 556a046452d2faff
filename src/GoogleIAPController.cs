/*
 * Wraps Unity IAP behind the CarrierStore interface. Initialize registers three consumable
 * products and passes this object to UnityPurchasing as its store listener, and OnInitialized
 * later keeps the returned controller and extension provider in static fields. MakePurchase goes
 * through IAPPurchase, which either answers the callback at once when the bypass flag is set or
 * looks the product up and starts a purchase. Unity IAP then calls ProcessPurchase, which checks
 * the product id against GlobalVars.GoogleSkus, sets purchaseComplete and reports to the callback
 * that IAPPurchase saved. All of this state is static, so every instance shares it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class GoogleIAPController : CarrierStore, IStoreListener
{
    /// <summary>
    /// Static, so once any instance has initialized, Initialize on another instance does nothing
    /// and reuses this controller.
    /// </summary>
    private static IStoreController m_StoreController; //Returned from IAP Services
    private static IExtensionProvider m_StoreExtensionProvider; // Can use for extra IAP Services

    public delegate void InternalPurchaseCallback(bool success, String error);
    [System.NonSerialized]
    public static string[] productPrices;

    public static int PurchaseNum = 0;
    public static string TempPrice;
    public static string TempPrice1;
    public static string TempPrice2;
    public static string TempPriceUnlock;

    private static CarrierStore.InternalInitCallback InitCallback;
    /// <summary>
    /// Each IAPPurchase call overwrites this, so only the most recent caller hears about the next
    /// ProcessPurchase result.
    /// </summary>
    private static CarrierStore.InternalPurchaseCallback InternalCallback;

    public override void Initialize(CarrierStore.InternalInitCallback callback)
    {
        // After a successful initialization, later calls skip everything, and the callback passed
        // in is neither stored nor called.
        if (m_StoreController == null)
        {
            UnityEngine.Debug.Log("GoogleIap Initialize");
            InitCallback = callback;
            InitializePurchasing();
        }
    }

    public bool IsInitialized()
    {
        //Returns whether or not IAP has been successfully initialized
        if (m_StoreController == null)
        {
            UnityEngine.Debug.Log("GoogleIap m_StoreController null");
        }
        if (m_StoreExtensionProvider == null)
        {
            UnityEngine.Debug.Log("GoogleIap m_StoreExtensionProvider null");
        }
        // Both fields are assigned together in OnInitialized, so in practice they are either both
        // set or both null.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    //Initialization
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        //Change product type to consumable
        builder.AddProduct(GlobalVars.Instance.LivesSku, ProductType.Consumable);
        builder.AddProduct(GlobalVars.Instance.RegularPriceSku, ProductType.Consumable);
        builder.AddProduct(GlobalVars.Instance.TriesSku, ProductType.Consumable);

        // The request is asynchronous, and its outcome comes back later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
        if (InitCallback != null)
        {
            UnityEngine.Debug.Log("GoogleIAP InitCallback success ");
            InitCallback(true);
        }
    }

    public static void GetUserData()
    {
    }

    public static void GetPreviousPurchases()
    {
    }

    public static void GetPurchasePrices()
    {

    }

    public static string GetPriceText(string productSku)
    {
        string resultPrice = string.Empty;
        return resultPrice;
    }

    public void IAPPurchase(string sku, CarrierStore.InternalPurchaseCallback callback)
    {
        // Cleared here and set to true in ProcessPurchase, so callers can poll it to see whether
        // the store has answered.
        GlobalVars.Instance.purchaseComplete = false;
        InternalCallback = callback;

        // With the bypass flag set, the store is never contacted and the callback gets success
        // straight away.
        if (GlobalVars.Instance.STOREBYPASS)
        {
            if (InternalCallback != null)
            {
                UnityEngine.Debug.Log("GoogleIAP storebypass shouldnt be called");
                InternalCallback(true, "all good");
            }
        }
        else
        {
            BuyProductID(sku);
        }
    }

    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID finds only ids registered with the builder in InitializePurchasing. Any other
            // id falls through to the log below, the callback is not called, and purchaseComplete
            // stays false.
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                UnityEngine.Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                UnityEngine.Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            UnityEngine.Debug.Log("BuyProductID FAIL. Not initialized.");
        }

    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            UnityEngine.Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring uses the Apple extension, so it only runs on iOS and macOS players.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            UnityEngine.Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // The lambda only receives a bool. Restored transactions themselves arrive through
            // ProcessPurchase.
            apple.RestoreTransactions(result =>
            {
                UnityEngine.Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            UnityEngine.Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public static void SetTempPrice(string sku)
    {
        // Prefixes "$" to whatever GetPriceText returns for the sku.
        TempPrice = "$" + GetPriceText(sku);
    }

    private static void EventHandler()
    {

        UnityEngine.Debug.Log("GoogleIAP Eventhandler for coins");

        string args = string.Empty;
        string sku = string.Empty;
        // An already-purchased result marks the purchase complete and returns without calling the
        // callback.
        if (args == "ALREADY_PURCHASED")
        {
            if (GlobalVars.Instance.purchaseComplete == false)
            {
                GlobalVars.Instance.purchaseComplete = true;
            }
            return;
        }
        bool success = false;
        string error = "all good";
        if (args == "SUCCESSFUL")
        {
            UnityEngine.Debug.Log("GoogleIAP eventhandler successful purchase");
            success = true;

            // The guard makes the analytics report and the SaveData call happen once per purchase,
            // even if the event repeats.
            if (GlobalVars.Instance.purchaseComplete == false)
            {
                string itemPurchased = string.Empty;
                string os_purchase_type = "Coins Store";
                itemPurchased = sku;

                GoogleAnalyticsController.reportBuyUnlockSuccessEvent();

                GlobalVars.Instance.SaveData();
                GlobalVars.Instance.purchaseComplete = true;
            }
        }
        else
        {
            error = "all bad";
            GoogleAnalyticsController.reportBuyUnlockErrorEvent();
        }

        if (InternalCallback != null)
        {
            UnityEngine.Debug.Log("GoogleIAP purchase eventhandler internalcallback success ");
            InternalCallback(success, error);
        }
    }

    public static int GetCoinsAmount(string sku)
    {
        string num = string.Empty;

        // Strips thousands separators so that, for example, "1,000" becomes "1000". int.Parse
        // throws FormatException on anything that is not a plain integer.
        num = num.Replace(",", string.Empty);

        int amount = int.Parse(num);
        return amount;
    }

    public override void MakePurchase(string mysku, CarrierStore.InternalPurchaseCallback callback)
    {
        // This is the CarrierStore entry point. It forwards to IAPPurchase, which honours the
        // bypass flag.
        IAPPurchase(mysku, callback);
    }

    //IStoreListener Interface
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        UnityEngine.Debug.Log("OnInitialized: PASS");
        // From here on IsInitialized returns true, and BuyProductID and RestorePurchases can
        // proceed.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logged. The fields stay null, so a later Initialize call will try again.
        UnityEngine.Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string itemPurchased = string.Empty;
        string os_purchase_type = string.Empty;

        bool success = false;
        string error = string.Empty;

        // The loop has no break and compares ordinally, so the match is case-sensitive and success
        // is true if any entry matches.
        for (int i = 0; i < GlobalVars.Instance.GoogleSkus.Count; i++)
        {
            UnityEngine.Debug.Log(string.Format("GoogleIap ProcessPurchase: Product: '{0}'", args.purchasedProduct.definition.id));
            if (string.Equals(args.purchasedProduct.definition.id, GlobalVars.Instance.GoogleSkus[i], System.StringComparison.Ordinal))
            {
                UnityEngine.Debug.Log(string.Format("GoogleIap ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                success = true;
            }
        }
        if (!success)
        {
            error = "ProcessPurchase: FAIL.Unrecognized product";
            UnityEngine.Debug.Log(string.Format("GoogleIap ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }


        // Set whether or not the product was recognised, so it signals that the store has
        // answered, not that the purchase succeeded.
        GlobalVars.Instance.purchaseComplete = true;

        if (InternalCallback != null)
        {
            UnityEngine.Debug.Log("GoogleIAP purchase internalcallback success ");
            InternalCallback(success, error);
        }

        // Complete tells Unity IAP the transaction is finished and is not to be delivered again,
        // even for an unrecognised product.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Only logged. InternalCallback is not called and purchaseComplete stays false, so callers
        // waiting on either get no answer for this purchase.
        UnityEngine.Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
