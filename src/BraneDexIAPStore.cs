/*
 * Wraps a CarrierStore purchase backend in a single component that survives scene loads, tracks
 * loading state, and passes purchase results both to a per-call callback and to an optional shared
 * OnChipsPurchase listener. Start marks the store as Initializing and creates a
 * GoogleIAPController as the backend. Initialize has to run after Start because it calls that
 * backend, unless IAPBYPASS is set, in which case it reports success directly. MakePurchase stores
 * the SKU and callback in fields that PurchaseChipsCallback reads back when the backend answers.
 * Prices come from the backend and fall back to the configured BraneDexProducts entry when the
 * backend returns an empty string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BraneDexIAPStore : MonoBehaviour {
    public enum ResponseStates {
        success,
        error
    };

    // Loading state
    public enum LoadingStates {
        Initializing, Initialized, Purchasing, Purchased
    };

    public class BraneDexProduct {
        public enum ProductType {
            StoreRegularItem, StoreSaleItem, StoreBestValueItem, StoreMostPopularItem, StoreBestValueSaleItem, StoreMostPopularSaleItem, PromoSale, OutOfChipsSale, PromoBSale
        }

        public string name;
        public string description;
        public string sku;
        public string amount; // number of chips this gets you
        public string price;
        public bool OnSale;
        public string PercentMore;
        public ProductType ItemType;
    }

    public delegate void OnPurchaseDelegate (string sku, bool success, string error);

    public static BraneDexIAPStore _instance = null;

    public static BraneDexIAPStore Instance {
        get {
            return _instance;
        }
    }

    public Dictionary<string, BraneDexProduct> BraneDexProducts;

    private bool Initialized;
    public bool IAPBYPASS;

    private LoadingStates LoadingState;
    public CarrierStore myIAP;

    /// <summary>
    /// Starts true so the first MakePurchase proceeds, and is set back to true in
    /// PurchaseChipsCallback.
    /// </summary>
    private bool PurchaseComplete = true;
    private string SkuBeingPurchased;
    private OnPurchaseDelegate CurrentPurchaseCallback;
    public OnPurchaseDelegate OnChipsPurchase;

    // Use this for initialization
    private void Awake () {
        // The first instance is kept and made persistent, and any later copy destroys its own
        // GameObject.
        if (_instance == null) {
            DontDestroyOnLoad(this.gameObject);
            _instance = this;
        } else {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    private void Start () {
        LoadingState = LoadingStates.Initializing;
        Debug.Log("GoogleIap branedex Start");

        Debug.Log("GoogleIap branedex Start GoogleIap");
        // The backend is held through the CarrierStore type, so its virtual Initialize,
        // MakePurchase and GetProductPrice are the ones called.
        myIAP = new GoogleIAPController();
    }

    public void Initialize () {
        if (IAPBYPASS) {
            InitCallback(true);
        } else {
            Debug.Log("GoogleIap BraneDex initialize");
            // InitCallback runs whenever the backend invokes the callback, which may be later than
            // this call.
            myIAP.Initialize(new CarrierStore.InternalInitCallback(InitCallback));
        }
    }

    // Main BraneDex store initialization callback
    public void InitCallback (bool success) {
        Initialized = true;
        LoadingState = LoadingStates.Initialized;
    }

    public bool IsInitialized () {
        // True in any state after Initializing, including Purchasing and Purchased.
        return LoadingState != LoadingStates.Initializing;
    }

    public BraneDexProduct GetProduct (string sku) {
        BraneDexProduct Product;
        // An unknown SKU leaves Product null, so callers receive null.
        BraneDexProducts.TryGetValue(sku, out Product);
        return Product;
    }

    public void MakePurchase (string mySku, OnPurchaseDelegate callback) {
        if (PurchaseComplete) {
            SkuBeingPurchased = mySku;
            CurrentPurchaseCallback = callback;
            myIAP.MakePurchase(mySku, PurchaseChipsCallback);
            GoogleAnalyticsController.reportBuyUnlockEvent(mySku);
        } else {
            // The rejection reports the SKU of the purchase already in progress, not the one
            // requested.
            callback(SkuBeingPurchased, false, "Purchase Already In Progress");
        }
    }

    public string GetProductPrice (string sku) {
        string price = myIAP.GetProductPrice(sku);
        // An empty store price falls back to the price configured in BraneDexProducts.
        if (price == string.Empty) {
            BraneDexProduct product;
            BraneDexProducts.TryGetValue(sku, out product);

            price = product.price;
        }
        return price;
    }

    public void PurchaseChipsCallback (bool success, string error) {
        PurchaseComplete = true;
        // The per-call callback runs before the shared OnChipsPurchase listener, and both receive
        // the SKU stored by MakePurchase.
        CurrentPurchaseCallback(SkuBeingPurchased, success, error);
        if (OnChipsPurchase != null) {
            OnChipsPurchase(SkuBeingPurchased, success, error);
        }

        // Only failed purchases are reported to analytics here; the attempt itself is reported in
        // MakePurchase.
        if (!success) {
            GoogleAnalyticsController.reportBuyUnlockErrorEvent();
        }
    }
}
