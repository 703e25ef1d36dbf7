using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Exception fired by BillingApiClient when an HTTP call fails.
/// Carries the parsed error code returned by the server when available.
/// </summary>
public class BillingApiException : Exception
{
    public const string ERROR_ALREADY_SUBSCRIBED = "already_subscribed";

    /// <summary>
    /// HTTP status code returned by the server. Negative or zero means a network-level
    /// error (offline, DNS failure, timeout) reported by UnityWebRequest.
    /// </summary>
    public long StatusCode { get; }

    /// <summary>
    /// Application-level error code parsed from the response body, e.g. "already_subscribed".
    /// </summary>
    public string ErrorCode { get; }

    /// <summary>
    /// Raw response body. Useful for logging.
    /// </summary>
    public string Body { get; }

    /// <summary>
    /// True when the call failed at the transport level (the request never reached the server).
    /// </summary>
    public bool IsNetworkError => StatusCode <= 0;

    /// <summary>
    /// True when the server returned a 5xx error.
    /// </summary>
    public bool IsServerError => StatusCode >= 500;

    /// <summary>
    /// True when the server refused the request because the user already owns a subscription.
    /// </summary>
    public bool IsAlreadySubscribed => StatusCode == 409 || ErrorCode == ERROR_ALREADY_SUBSCRIBED;

    /// <summary>
    /// The message holds the status code and raw body, so logging the exception shows the server
    /// reply.
    /// </summary>
    public BillingApiException(long statusCode, string errorCode, string body) : base($"HTTP {statusCode}: {body}")
    {
        this.StatusCode = statusCode;
        this.ErrorCode = errorCode;
        this.Body = body;
    }
}

/// <summary>
/// One subscription plan as returned by the billing plans request.
/// </summary>
[Serializable]
public class SubscriptionPlanInfo
{
    public string priceKey;
    public string label;
    public string interval;
    public float amount;
    public string currency;

    public int trialDays;
    public bool trialEligible;
    public string trialReason;
}

/// <summary>
/// The current subscription block nested in the plans response.
/// </summary>
[Serializable]
public class CurrentSubscriptionInfo
{
    public bool active;
    public bool isTrial;
    public string endsAt;
    public string source;
}

/// <summary>
/// Response of the billing plans request.
/// </summary>
[Serializable]
public class SubscriptionPlansResponse
{
    public List<SubscriptionPlanInfo> plans = new List<SubscriptionPlanInfo>();
    public CurrentSubscriptionInfo currentSubscription = new CurrentSubscriptionInfo();

    /// <summary>
    /// Null or empty keys never match; the first plan with an equal key wins and null entries are
    /// skipped.
    /// </summary>
    public SubscriptionPlanInfo GetPlan(string priceKey)
    {
        if (string.IsNullOrEmpty(priceKey))
            return null;
        foreach (SubscriptionPlanInfo plan in plans)
        {
            if (plan != null && plan.priceKey == priceKey)
                return plan;
        }
        return null;
    }
}
