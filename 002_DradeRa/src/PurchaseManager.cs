/*
 * Tracks checkout purchases and grants the configured product for them. The first constructor call
 * becomes the instance, loads the product asset and creates the checkout with OnCheckoutEvent as
 * its callback. LoadUserPurchases reads saved purchases and keeps the pending ones. It asks the
 * checkout for an update on each Created one, grants the product for Completed ones and retries
 * Done ones that failed. UpdatePurchase saves a changed purchase and applies the same pending
 * rules. GetPendingDonePurchaseData picks a pending purchase for the configured product.
 */
using NetCheckout;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class PurchaseManager
{
    public static PurchaseManager instance;

    /// <summary>
    /// A read-once flag: the first read after LoadUserPurchases returns true and resets it, so
    /// later reads return false.
    /// </summary>
    private bool _firstTime = false;
    public bool FirstTime
    {
        get
        {
            var result = _firstTime;

            if (_firstTime) _firstTime = false;

            return result;
        }
        private set
        {
            _firstTime = value;
        }
    }

    [SerializeField]
    private ProductBaseSO _productSO;

    /// <summary>
    /// Pending purchases keyed by purchase key.
    /// </summary>
    private Dictionary<string, PurchaseData> _pendingPurchases = new();

    private Checkout _checkout;
    /// <summary>
    /// Set before each checkout request and cleared by OnCheckoutEvent; LoadUserPurchases polls it
    /// every 100 ms.
    /// </summary>
    private bool _waitingCeckoutEvent;
    private PurchaseData _loadedPurchaseData;

    public PurchaseManager()
    {
        // A later construction only logs an error and leaves its own _checkout and _productSO
        // unset.
        if (instance == null)
        {
            _productSO = Resources.Load<ProductBaseSO>("Shop/YearSubscriptionNonConsumable");
            _checkout = new Checkout(new StripeCheckout(),OnCheckoutEvent);
            instance = this;
        }
        else Debug.LogError("PurchaseManager is created yet.");
    }

    public async Task LoadUserPurchases()
    {
       FirstTime = true;
       List<PurchaseData> purchases = await PlayerDB.LoadPurchases();

        _pendingPurchases.Clear();

        for (int i = 0, length = purchases.Count; i < length; i++)
        {
            var purchaseData = purchases[i];
            if (IsPendingPurchase(purchaseData))
            {
                // Dictionary.Add throws if two loaded purchases share a key.
                _pendingPurchases.Add(purchaseData.key, purchaseData);

                if (purchaseData.state == PurchaseState.Created)
                {
                    // Cleared first, so an earlier purchase's result is not taken for this one.
                    _loadedPurchaseData = null;
                    _waitingCeckoutEvent = true;
                    _checkout.LoadPurchaseData(purchaseData);

                    while (_waitingCeckoutEvent)
                    {
                        await Task.Delay(100);
                    }

                    // The saved record is kept when the checkout reported nothing past Created.
                    if (_loadedPurchaseData != null) purchaseData = _loadedPurchaseData;
                }

                switch (purchaseData.state)
                {
                    case PurchaseState.Completed:
                        // Completed purchases are granted, which sets them to Done, and then
                        // saved. Done ones reach here only with an earlier error, are retried and
                        // are not saved here.
                        await ExecutePurchase(purchaseData, _productSO);

                        await PlayerDB.SavePurchase(purchaseData);
                        break;
                    case PurchaseState.Done:
                        await ExecutePurchase(purchaseData, _productSO);

                        break;
                }

                // Done without an error is removed, while a failed grant stays pending for the
                // next load.
                UpdatePendingDictionary(purchaseData);
            }
        }
    }

    private void OnCheckoutEvent(PurchaseData purchaseData)
    {
        // A null result or one still in Created counts as no news and is reported as null.
        _loadedPurchaseData = purchaseData != null && purchaseData.state!=PurchaseState.Created ? purchaseData : null;

        _waitingCeckoutEvent = false;
    }

    private void UpdatePendingDictionary (PurchaseData purchaseData)
    {
        // Created, GoToConfirme and Completed are stored or replaced by key. Expired is removed,
        // and Done stays only while it carries an error. Other states leave the dictionary
        // unchanged.
        switch (purchaseData.state)
        {
            case PurchaseState.Created:
            case PurchaseState.GoToConfirme:
            case PurchaseState.Completed:
                if (_pendingPurchases.ContainsKey(purchaseData.key))
                    _pendingPurchases[purchaseData.key] = purchaseData;
                else _pendingPurchases.Add(purchaseData.key, purchaseData);
                break;
            case PurchaseState.Expired:
                if (_pendingPurchases.ContainsKey(purchaseData.key))
                    _pendingPurchases.Remove(purchaseData.key);
                return;
            case PurchaseState.Done:
                if (purchaseData.isPurchaseError)
                {
                    if (_pendingPurchases.ContainsKey(purchaseData.key))
                        _pendingPurchases[purchaseData.key] = purchaseData;
                    else _pendingPurchases.Add(purchaseData.key, purchaseData);
                }
                else
                {
                    if (_pendingPurchases.ContainsKey(purchaseData.key))
                        _pendingPurchases.Remove(purchaseData.key);
                }
                break;
        }
    }

    public async Task UpdatePurchase(PurchaseData purchaseData)
    {
        // The save finishes before the dictionary changes, following the same rules as
        // UpdatePendingDictionary.
        await PlayerDB.SavePurchase(purchaseData);

        switch (purchaseData.state)
        {
            case PurchaseState.Created:
            case PurchaseState.GoToConfirme:
            case PurchaseState.Completed:
                if (_pendingPurchases.ContainsKey(purchaseData.key))
                    _pendingPurchases[purchaseData.key] = purchaseData;
                else _pendingPurchases.Add(purchaseData.key, purchaseData);
                break;
            case PurchaseState.Expired:
                if (_pendingPurchases.ContainsKey(purchaseData.key))
                    _pendingPurchases.Remove(purchaseData.key);
                return;
            case PurchaseState.Done:
                if (purchaseData.isPurchaseError)
                {
                    if (_pendingPurchases.ContainsKey(purchaseData.key))
                        _pendingPurchases[purchaseData.key] = purchaseData;
                    else _pendingPurchases.Add(purchaseData.key, purchaseData);
                }
                else if(_pendingPurchases.ContainsKey(purchaseData.key))
                        _pendingPurchases.Remove(purchaseData.key);
                break;
        }
    }

    private async Task ExecutePurchase(PurchaseData purchaseData, ProductBaseSO productSO)
    {
        // Set to Done before granting, so a failed grant leaves Done with isPurchaseError, which
        // still counts as pending.
        purchaseData.state = PurchaseState.Done;

        var error = await productSO.Invoke();

        // A null or empty result from Invoke means success.
        purchaseData.isPurchaseError = !string.IsNullOrEmpty(error);

        if(purchaseData.isPurchaseError) purchaseData.error = error == null ? "" : error;
    }

    private bool IsPendingPurchase(PurchaseData purchaseData)
    {
        // && binds tighter than ||, so the error check applies only to Done.
        return (purchaseData.state == PurchaseState.Created || purchaseData.state == PurchaseState.GoToConfirme || purchaseData.state == PurchaseState.Completed || purchaseData.state == PurchaseState.Done && purchaseData.isPurchaseError);
    }

    public PurchaseData GetPendingDonePurchaseData()
    {
        PurchaseData result = null;

        // Keeps the last matching purchase seen but stops at the first matching Done one, so a
        // failed Done purchase wins if reached. Dictionary enumeration order decides between the
        // rest, and the result is null when nothing matches.
        foreach (var item in _pendingPurchases)
        {
            var purchase = item.Value;

            if (IsPendingPurchase(purchase) &&  purchase.productKey == _productSO.key)
            {
                result = purchase;

                if (purchase.state == PurchaseState.Done) break;
            }
        }

        return result;
    }
}
