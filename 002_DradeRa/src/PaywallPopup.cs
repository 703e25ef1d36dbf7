/*
 * Base class for paywall popups. SetNextPopupContext stores static values that the next popup
 * copies in Awake, so it must be called before that popup is created. On enable the popup shows
 * cached plans, then asks the backend for fresh ones; subclasses handle both through
 * OnPlansReceived. A completed checkout call sets a flag, and the next regained focus shows the
 * processing panel until a timeout. An activated subscription clears all popups.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

// Shared base for GetPremiumPopUp and FreeTrialPopUp: source/return metadata, the backend-owned
// offer data, the plan refresh and the post-checkout processing state.
public abstract class PaywallPopup : PopupParent
{
    [Header("Post-checkout processing (optional wiring)")]
    [Tooltip("Shown when the app regains focus after opening a checkout, while the webhook activates the subscription.")]
    [SerializeField] private bool _showProcessingPanel;
    [SerializeField] private GameObject _processingStateParent;
    [SerializeField] private float _processingTimeoutSeconds = 20f;

    protected PaywallSource Source { get; private set; }
    protected TrainingConfigData TrainingContext { get; private set; }

    /// <summary>
    /// Static, so every popup reads the same pending values. They are not reset after reading, so a
    /// popup opened without a new call inherits the previous context.
    /// </summary>
    private static PaywallSource _pendingSource;
    private static TrainingConfigData _pendingTrainingContext;
    private bool _checkoutLaunched;
    private bool _isBillingBusy;
    private Coroutine _processingTimeoutCoroutine;

    public static void SetNextPopupContext(PaywallSource source, TrainingConfigData trainingContext)
    {
        _pendingSource = source;
        _pendingTrainingContext = trainingContext;
    }

    protected virtual void Awake()
    {
        Source = _pendingSource;
        TrainingContext = _pendingTrainingContext;

        if (_processingStateParent)
            _processingStateParent.SetActive(false);
    }

    protected virtual void OnEnable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged += OnSubscriptionStatusChanged;

        // Cached plan data is shown before the first refresh answer.
        if (BillingService.CachedPlans != null)
            OnPlansReceived(BillingService.CachedPlans, false);

        // Runs on every enable, so each opening fetches the plans once.
        RefreshPlansFromBackend();
    }

    protected virtual void OnDisable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged -= OnSubscriptionStatusChanged;
    }

    // Offer data (number of trial days, eligibility), once per open popup.
    private async void RefreshPlansFromBackend()
    {
        SubscriptionPlansResponse response;

        try
        {
            response = await BillingService.GetPlansAsync(false);
        }
        catch (Exception exception)
        {
            // On failure the popup keeps whatever cached or fallback data it already shows.
            Debug.LogWarning(">>>" + GetType().Name + ": Couldn't fetch subscription plans, showing the paywall without trial info. " + exception.Message);
            return;
        }

        // The popup may have been destroyed or disabled while the request was pending.
        if (!this || !isActiveAndEnabled)
            return;

        OnPlansReceived(response, true);
    }

    protected abstract void OnPlansReceived(SubscriptionPlansResponse response, bool isFresh);

    protected async Task LaunchCheckoutAsync(MonthlySubscriptionPriceData priceData, bool viaTrialOffer = false)
    {
        // A second call while one is in flight is dropped, as is a null price.
        if (_isBillingBusy || priceData == null)
            return;

        _isBillingBusy = true;

        try
        {
            await BillingService.OpenCheckoutAsync(priceData.priceKey, null);
            // Analytics and the launched flag follow only if opening the checkout didn't throw. On
            // a throw, the finally still clears the busy flag.
            AnalyticsUg.CheckoutStarted(priceData, viaTrialOffer);
            NotifyCheckoutLaunched();
        }
        finally
        {
            _isBillingBusy = false;
        }
    }

    protected void NotifyCheckoutLaunched()
    {
        _checkoutLaunched = true;
    }

    private void OnSubscriptionStatusChanged(bool subValue)
    {
        // Only an activation closes the popups; a false status is ignored.
        if (!subValue)
            return;

        PopupsManager.instance.Clear();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus || !_checkoutLaunched)
            return;

        // Cleared first, so the panel appears once per launched checkout, not on every focus
        // regain.
        _checkoutLaunched = false;
        ShowProcessingState();
    }

    private void ShowProcessingState()
    {
        if (!_showProcessingPanel || !_processingStateParent)
            return;

        _processingStateParent.SetActive(true);

        // A running timer is restarted, so the panel stays up a full timeout from the latest focus
        // regain.
        if (_processingTimeoutCoroutine != null)
            StopCoroutine(_processingTimeoutCoroutine);

        _processingTimeoutCoroutine = StartCoroutine(HideProcessingAfterTimeout());
    }

    private IEnumerator HideProcessingAfterTimeout()
    {
        // Uses real time, so the timeout ignores Time.timeScale. In this class only this timer
        // hides the panel.
        yield return new WaitForSecondsRealtime(_processingTimeoutSeconds);
        _processingStateParent.SetActive(false);
        _processingTimeoutCoroutine = null;
    }
}
