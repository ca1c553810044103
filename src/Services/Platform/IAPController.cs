/*
 * Wraps Unity IAP as a lazily created singleton store listener. InitIAP registers each product of
 * PlatformSettings.currentPlatform, and Unity IAP answers through OnInitialized or
 * OnInitializeFailed. A purchase goes from purchaseProduct, which stores the caller's success,
 * fail and cancel callbacks in fields, to ProcessPurchase or OnPurchaseFailed, which copy them out
 * and clear the fields. A new purchase stays pending until ClientServerController accepts its
 * receipt; while b_restoring is set, ProcessPurchase instead records and grants each item at once.
 * Game IDs are mapped to store identifiers through the platform's InAppPurchaseInfo list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's store: registers the current platform's products with Unity IAP, looks them up by
/// game ID or store ID, buys and restores them. A purchase is confirmed once the server has
/// claimed its receipt; restored ones are collected in l_restoredPurchases.
/// </summary>
public class IAPController : IStoreListener
{
    public static Action<InAppPurchaseInfo, bool> OnPurchaseSuccess;
    public static Action<PurchaseEventArgs> OnPurchaseCompleted;
    public static Action OnFinishedInitialization;

    static IAPController _Instance;

    public bool b_inited;
    public List<InAppPurchaseInfo> l_restoredPurchases = new List<InAppPurchaseInfo>();

    /// <summary>
    /// Both stay null until OnInitialized. getStoreKitProduct and HasBoughtAnyIAP check
    /// m_controller for null, and restoreCompletedTransactions checks b_inited, before using them.
    /// </summary>
    IStoreController m_controller;
    IExtensionProvider m_extensions;
    /// <summary>
    /// Blocks a second InitIAP once initialization has begun; OnInitializeFailed clears it so a
    /// later InitIAP can try again.
    /// </summary>
    bool b_initStarted;
    bool b_restoring;

    /// <summary>
    /// Callbacks of the latest purchaseProduct call, held until the store answers through
    /// ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    Action<Product, string> a_success;
    Action a_fail;
    Action a_cancel;

    public static IAPController GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new IAPController();
        }
        return _Instance;
    }

    public void InitIAP()
    {
        if (b_initStarted)
            return;
        b_initStarted = true;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Products that grant gems can be bought again; the others (themes, bundles, remove ads)
        // are owned once.
        foreach (InAppPurchaseInfo info in PlatformSettings.currentPlatform.inAppPurchaseInfo)
        {
            builder.AddProduct(info.productIdentifier, info.amount > 0 ? ProductType.Consumable : ProductType.NonConsumable);
        }
        // Initialization is asynchronous: the result arrives later on this object, not as a return
        // value.
        UnityPurchasing.Initialize(this, builder);
    }

    #region Products

    /// <summary>
    /// Linear search by store identifier. The first match wins, and null is returned when none
    /// matches.
    /// </summary>
    InAppPurchaseInfo getInfoByProductIdentifier(string _productIdentifier)
    {
        foreach (InAppPurchaseInfo info in PlatformSettings.currentPlatform.inAppPurchaseInfo)
        {
            if (info.productIdentifier == _productIdentifier)
                return info;
        }
        return null;
    }

    public Product getStoreKitProduct(string _productIdentifier)
    {
        // Before initialization this gives null rather than failing, so hasStoreKitProductByID
        // stays false until the store is ready.
        if (m_controller == null)
            return null;
        return m_controller.products.WithID(_productIdentifier);
    }

    public Product getStoreKitProductByID(string _id)
    {
        InAppPurchaseInfo info = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID(_id);
        if (info == null)
            return null;
        return getStoreKitProduct(info.productIdentifier);
    }

    public bool hasStoreKitProductByID(string _id)
    {
        return getStoreKitProductByID(_id) != null;
    }

    /// <summary>
    /// Display data of a product: the discount shown is the product's own percent off.
    /// </summary>
    public IAPExtraInfo getExtraInfo(string _id)
    {
        InAppPurchaseInfo info = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID(_id);
        // The percent is scaled to a fraction: f_percent_off 25 gives f_discount 0.25, and an
        // unknown ID gives 0.
        return new IAPExtraInfo { ID = _id, f_discount = info != null ? info.f_percent_off * 0.01f : 0f };
    }

    public bool HasBoughtAnyIAP()
    {
        if (m_controller == null)
            return false;
        // Returns true at the first product that has a receipt, and false when none has one or the
        // store is not initialized.
        foreach (Product p in m_controller.products.all)
        {
            if (p.hasReceipt)
                return true;
        }
        return false;
    }

    #endregion

    #region Purchases

    public void purchaseProduct(string _productIdentifier, int _quantity, string _payload, Action<Product, string> _success, Action _fail, Action _cancel)
    {
        Product product = getStoreKitProduct(_productIdentifier);
        // When the store is not ready, the product is unknown or it can't be bought, fail is
        // called at once and no callbacks are stored.
        if (!b_inited || product == null || !product.availableToPurchase)
        {
            Debug.Log("IAP - cannot purchase " + _productIdentifier);
            if (_fail != null) _fail();
            return;
        }
        // The callbacks are stored before InitiatePurchase because the store's answer comes later,
        // through the listener methods.
        a_success = _success;
        a_fail = _fail;
        a_cancel = _cancel;
        Debug.Log("IAP - purchase " + _productIdentifier);
        m_controller.InitiatePurchase(product);
    }

    public void purchaseProductByID(string _id, int _quantity, string _payload, Action<Product, string> _success, Action _fail, Action _cancel)
    {
        InAppPurchaseInfo info = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID(_id);
        if (info == null)
        {
            if (_fail != null) _fail();
            return;
        }
        purchaseProduct(info.productIdentifier, _quantity, _payload, _success, _fail, _cancel);
    }

    public void restoreCompletedTransactions(Action _success, Action _fail)
    {
        // Cleared first, so the list holds only this restore's items, even when the restore fails
        // at once.
        l_restoredPurchases.Clear();
        if (!b_inited)
        {
            if (_fail != null) _fail();
            return;
        }
        // The flag must be set before RestoreTransactions, because ProcessPurchase checks it for
        // each product the restore delivers.
        b_restoring = true;
        m_extensions.GetExtension<IAppleExtensions>().RestoreTransactions((_result) =>
        {
            // Cleared before the callbacks run, so any purchase after the restore takes the normal
            // claim path.
            b_restoring = false;
            Debug.Log("IAP - restored " + l_restoredPurchases.Count + " purchases: " + _result);
            if (_result)
            {
                if (_success != null) _success();
            }
            else if (_fail != null) _fail();
        });
    }

    #endregion

    #region IStoreListener

    public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
    {
        m_controller = _controller;
        m_extensions = _extensions;
        b_inited = true;
        Debug.Log("IAP - initialized");
        if (OnFinishedInitialization != null)
            OnFinishedInitialization();
    }

    public void OnInitializeFailed(InitializationFailureReason _error)
    {
        b_initStarted = false;
        Debug.Log("IAP - initialization failed: " + _error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e)
    {
        Product product = _e.purchasedProduct;
        InAppPurchaseInfo info = getInfoByProductIdentifier(product.definition.id);
        // An unknown product is completed without granting anything, so the store does not keep it
        // pending.
        if (info == null)
            return PurchaseProcessingResult.Complete;

        // Restored items are granted again without a new claim.
        if (b_restoring)
        {
            // The true argument marks a restore; the purchase callbacks are not used on this path.
            l_restoredPurchases.Add(info);
            if (OnPurchaseSuccess != null)
                OnPurchaseSuccess(info, true);
            return PurchaseProcessingResult.Complete;
        }

        // Raised before the server claim, whatever the claim's outcome.
        if (OnPurchaseCompleted != null)
            OnPurchaseCompleted(_e);

        // The callbacks are copied to locals and the fields are cleared. The claim's callbacks
        // then use this purchase's actions even if another purchase starts in the meantime.
        Action<Product, string> success = a_success;
        Action fail = a_fail;
        a_success = null;
        // Cancel is dropped here: once the store has succeeded, a failed claim reaches only fail.
        a_fail = a_cancel = null;
        // The purchase stays pending until the server accepts the receipt.
        ClientServerController.Instance.ClaimIAP(product, product.receipt, () =>
        {
            // The purchase is confirmed only when the claim succeeds; on failure it stays pending
            // in Unity IAP.
            m_controller.ConfirmPendingPurchase(product);
            if (OnPurchaseSuccess != null)
                OnPurchaseSuccess(info, false);
            if (success != null)
                success(product, product.receipt);
        }, (_code, _msg) =>
        {
            Debug.Log("IAP - claim failed " + _code + " " + _msg);
            if (fail != null) fail();
        });
        // Pending tells Unity IAP to keep the transaction open until ConfirmPendingPurchase is
        // called.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason)
    {
        Debug.Log("IAP - purchase failed " + _product.definition.id + ": " + _reason);
        // The same copy-and-clear as in ProcessPurchase. UserCancelled goes to cancel, and every
        // other reason goes to fail.
        Action fail = a_fail;
        Action cancel = a_cancel;
        a_success = null;
        a_fail = a_cancel = null;
        if (_reason == PurchaseFailureReason.UserCancelled)
        {
            if (cancel != null) cancel();
        }
        else if (fail != null) fail();
    }

    #endregion
}
