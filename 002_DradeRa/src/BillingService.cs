using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Thin gateway the UI talks to for plans and subscription management.
/// </summary>
public static class BillingService
{
    private static IBillingProvider _provider = new StripeCloudFunctionsProvider();

    /// <summary>
    /// How long a cached plans response stays usable before GetPlansAsync
    /// will refetch.
    /// </summary>
    private const float CACHE_TTL_SECONDS = 30f;

    /// <summary>
    /// Shared in-flight request so a second caller awaits the same HTTP
    /// round trip instead of making a parallel one.
    /// </summary>
    private static Task<SubscriptionPlansResponse> _inFlightRequest;

    /// <summary>
    /// Last successful response, paired with the realtime timestamp it
    /// was captured at. Compared against CACHE_TTL_SECONDS on the next
    /// GetPlansAsync call to decide whether to reuse or refetch.
    /// </summary>
    private static SubscriptionPlansResponse _cachedResponse;
    private static float _cachedAtRealtime;

    private static bool _isTrialEligible;

    /// <summary>
    /// True when any plan in the cached response carries
    /// trialEligible + a positive trialDays. False before the first
    /// fetch completes and after the session state is reset.
    /// </summary>
    public static bool IsTrialEligibleCached => _isTrialEligible;

    /// <summary>
    /// Last successful plans response, or null if no fetch has completed
    /// successfully in this session.
    /// </summary>
    public static SubscriptionPlansResponse CachedPlans => _cachedResponse;

    /// <summary>
    /// Fires exactly when the cached trial-eligibility flag flips.
    /// The bool carried is the new value.
    /// </summary>
    public static event Action<bool> OnTrialEligibilityChanged;

    /// <summary>
    /// Returns plan details from the provider.
    ///
    /// Dedup strategy:
    ///   1. If some other caller is already mid-flight, return the same
    ///      Task instead of making a parallel HTTP request.
    ///   2. Otherwise, if we have a non-expired cached response and
    ///      forceRefresh is false, return it immediately (zero network).
    ///   3. Otherwise, kick off a fresh request and stash the Task so
    ///      concurrent callers can join it.
    /// </summary>
    public static Task<SubscriptionPlansResponse> GetPlansAsync(bool forceRefresh = false)
    {
        // A running request is returned even when forceRefresh is true, so a forced refresh joins
        // the fetch already under way instead of starting a second one.
        if (_inFlightRequest != null)
        {
            return _inFlightRequest;
        }

        // The cache is used only within CACHE_TTL_SECONDS of capture. For example, a response
        // cached at 100s is reused until 130s of realtime, and a call at 131s refetches.
        if (!forceRefresh
            && _cachedResponse != null
            && (Time.realtimeSinceStartup - _cachedAtRealtime) < CACHE_TTL_SECONDS)
        {
            return Task.FromResult(_cachedResponse);
        }

        Task<SubscriptionPlansResponse> request = FetchPlansAsync();
        // If the fetch finished synchronously, its finally block has already run. Storing it here
        // would leave a completed task in _inFlightRequest, and every later call would keep
        // returning that same result.
        if (!request.IsCompleted)
        {
            _inFlightRequest = request;
        }
        return request;
    }

    /// <summary>
    /// Clears the cache and the in-flight slot. A fetch still running will write its result back to
    /// the cache when it completes.
    /// </summary>
    public static void ResetSessionState()
    {
        _cachedResponse = null;
        _inFlightRequest = null;
        _cachedAtRealtime = 0f;
        SetTrialEligible(false);
    }

    /// <summary>
    /// Fire-and-forget warmup of the plans cache. Failure is only logged.
    /// </summary>
    public static async Task PrefetchPlansAsync()
    {
        try
        {
            await GetPlansAsync(false);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning(">>>BillingService: Plan prefetch failed, paywall CTAs stay on their default label. " + e.Message);
        }
    }

    /// <summary>
    /// Does the actual provider round trip and updates the shared cache
    /// on success. The in-flight field is cleared in a finally block so
    /// subsequent callers can start a fresh request after this one
    /// completes.
    /// </summary>
    private static async Task<SubscriptionPlansResponse> FetchPlansAsync()
    {
        try
        {
            SubscriptionPlansResponse response = await _provider.GetPlansAsync();
            // The timestamp is set together with the response. The TTL check measures the age of
            // this exact response.
            _cachedResponse = response;
            _cachedAtRealtime = Time.realtimeSinceStartup;

            // Treat the presence of any trialEligible plan as the trial
            // signal.
            SetTrialEligible(
                response.plans != null
                && response.plans.Any((plan) => plan != null
                    && plan.trialEligible
                    && plan.trialDays > 0));

            return response;
        }
        finally
        {
            // Runs on success and on failure, so a failed fetch never blocks later callers from
            // retrying.
            _inFlightRequest = null;
        }
    }

    private static void SetTrialEligible(bool eligible)
    {
        // Assigning an unchanged value does nothing, so listeners hear only real transitions.
        if (_isTrialEligible == eligible) return;
        _isTrialEligible = eligible;
        OnTrialEligibilityChanged?.Invoke(eligible);
    }

    /// <summary>
    /// Opens the billing-management page for the player's subscription,
    /// chosen by <see cref="SubscriptionHandler.GetSubscriptionSource"/>:
    ///   * Stripe  -> Stripe Customer Portal session URL from the provider.
    ///   * PayPal  -> PayPal subscriptions page.
    ///   * Unknown -> Shopify Account page.
    /// Any failure falls back to the Shopify Account page.
    /// </summary>
    public static async Task OpenManagementPortalAsync()
    {
        SubscriptionHandler.PaymentMethod source =
            SubscriptionHandler.GetSubscriptionSource();

        UnityEngine.Debug.Log($">>>Opening subscription handling from source: {source}");

        AnalyticsUg.SubscriptionPortalOpened(source);

        // The Stripe branch is the only one that awaits network work. Any exception from it, or
        // from OpenURL, lands on the Shopify Account page.
        try
        {
            switch (source)
            {
                case SubscriptionHandler.PaymentMethod.Stripe:
                    string portalUrl = await _provider.CreatePortalUrlAsync();
                    UnityEngine.Application.OpenURL(portalUrl);
                    break;

                case SubscriptionHandler.PaymentMethod.PayPal:
                    UnityEngine.Application.OpenURL(SoftwareURLs.GetPayPalSubscriptionsUrl());
                    break;

                case SubscriptionHandler.PaymentMethod.Unknown:
                default:
                    UnityEngine.Application.OpenURL(SoftwareURLs.GetShopifyAccountUrl());
                    break;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
            UnityEngine.Debug.LogError(">>>Portal session creation failed so we are going to open the Shopify account page.");
            UnityEngine.Application.OpenURL(SoftwareURLs.GetShopifyAccountUrl());
        }
    }

    /// <summary>
    /// Opens the provider's checkout page for a plan. A player who is already subscribed gets the
    /// management portal instead; a network or server failure opens the fallback page (the
    /// Shopify checkout when none is given). Any other failure reaches the caller.
    /// </summary>
    public static async Task OpenCheckoutAsync(string priceKey, string fallbackUrl = null)
    {
        try
        {
            UnityEngine.Application.OpenURL(await _provider.CreateCheckoutUrlAsync(priceKey));
        }
        catch (BillingApiException e) when (e.IsAlreadySubscribed)
        {
            await OpenPortalForAlreadySubscribedAsync();
        }
        catch (Exception e) when (ShouldFallBackToShopify(e))
        {
            UnityEngine.Debug.LogError(e);
            UnityEngine.Application.OpenURL(fallbackUrl ?? SoftwareURLs.GetShopifyCheckoutFallbackUrl());
        }
    }

    /// <summary>
    /// True when a failure is not a typed <c>BillingApiException</c>, or
    /// is one that classifies as a network or server error.
    /// </summary>
    private static bool ShouldFallBackToShopify(Exception e)
    {
        BillingApiException api = e as BillingApiException;
        return api == null || api.IsNetworkError || api.IsServerError;
    }

    /// <summary>
    /// Portal path for the "already subscribed" branch of the paywalls.
    /// Non-Stripe sources go through <see cref="OpenManagementPortalAsync"/>;
    /// Stripe opens the portal directly and falls back to the Shopify
    /// Account page on failure.
    /// </summary>
    private static async Task OpenPortalForAlreadySubscribedAsync()
    {
        SubscriptionHandler.PaymentMethod source =
            SubscriptionHandler.GetSubscriptionSource();

        if (source != SubscriptionHandler.PaymentMethod.Stripe)
        {
            await OpenManagementPortalAsync();
            return;
        }

        try
        {
            UnityEngine.Application.OpenURL(await _provider.CreatePortalUrlAsync());
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
            UnityEngine.Application.OpenURL(SoftwareURLs.GetShopifyAccountUrl());
        }
    }
}
