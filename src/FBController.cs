/*
 * Forwards each completed in-app purchase to Facebook analytics. Listening to
 * IAPController.OnPurchaseCompleted starts in Start and ends in OnDestroy. The handler logs the
 * localized price cast to float and the currency code, with the store-specific product id under a
 * custom parameter key.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.Purchasing;

public class FBController : MonoBehaviour
{
    private void Awake ()
    {

    }

    private void Start ()
    {
        addListeners ();
    }

    private void OnDestroy ()
    {
        removeListeners ();
    }

    public void addListeners () {
        IAPController.OnPurchaseCompleted += OnPurchaseCompleted;
    }

    public void removeListeners () {
        IAPController.OnPurchaseCompleted -= OnPurchaseCompleted;
    }

    private void OnPurchaseCompleted (PurchaseEventArgs _e)
    {
        var _dict = new Dictionary<string, object>();
        _dict["mygame_packagename"] = _e.purchasedProduct.definition.storeSpecificId;

        FB.LogPurchase((float)_e.purchasedProduct.metadata.localizedPrice ,_e.purchasedProduct.metadata.isoCurrencyCode, _dict);
    }

    private void Update ()
    {

    }

    [ContextMenu ("Debug")]
    private void d_debug ()
    {

    }
}
