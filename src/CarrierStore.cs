/*
 * Default purchase backend that answers at once: Initialize and MakePurchase call their callbacks
 * immediately with success, and GetProductPrice returns an empty string so callers fall back to
 * configured prices. The methods are virtual so that subclasses can replace this behaviour.
 */
using UnityEngine;

public class CarrierStore {
    // Selected store's callback
    private InternalInitCallback InitCallback;

    /// <summary>
    /// Static, so it is shared by every CarrierStore instance.
    /// </summary>
    private static InternalPurchaseCallback InternalCallback;

    public virtual void Initialize (InternalInitCallback callback) {
        InitCallback = callback;
        InitCallback(true);
    }

    public virtual void MakePurchase (string sku, InternalPurchaseCallback callback) {
        Debug.Log("GoogleIap EDITOR SHOULDNT BE HERE " + sku);
        InternalCallback = callback;
        // Reports success with the message "all good" without contacting any store.
        InternalCallback(true, "all good");
    }

    public virtual string GetProductPrice (string sku) {
        // An empty price makes BraneDexIAPStore.GetProductPrice fall back to the configured product
        // price.
        return string.Empty;
    }

    public delegate void InternalInitCallback (bool success);

    public delegate void InternalPurchaseCallback (bool success, string error);
}
