/*
 * Implements the billing provider over three HTTP endpoints: plans, checkout session and customer
 * portal. Each public method resolves its URL through CloudFunctionsBackend and throws
 * InvalidOperationException when the URL is blank. It then fetches an ID token, POSTs JSON through
 * PostJsonAsync and parses the reply. HTTP and transport failures come out of PostJsonAsync as
 * BillingApiException with a status and any "error" code from the body. Parse failures and a
 * missing url come out as plain exceptions that include the raw body.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

/// <summary>
/// Current Stripe implementation of IBillingProvider. Talks to the Cloud
/// Functions configured in Configurations/version.ini:
///   subscriptionPlansUrl
///   stripeCheckoutSessionUrl
///   stripeCustomerPortalUrl
/// </summary>
public class StripeCloudFunctionsProvider : IBillingProvider
{
    /// <summary>
    /// UnityWebRequest.timeout is in seconds. A request that exceeds it ends as a connection error,
    /// so it surfaces as BillingApiException with status 0.
    /// </summary>
    private const int TIMEOUT_SECONDS = 20;

    public async Task<SubscriptionPlansResponse> GetPlansAsync()
    {
        string endpoint = CloudFunctionsBackend.Resolve(
            BackendService.Billing,
            SoftwareURLs.GetStripeSubscriptionPlansUrl());

        if (string.IsNullOrWhiteSpace(endpoint))
        {
            throw new InvalidOperationException("Stripe subscriptionPlansUrl is not set.");
        }

        string idToken = await CloudFunctionsBackend.GetIdTokenAsync(BackendService.Billing, false);
        // The plans endpoint receives an empty JSON object and is identified only by the bearer
        // token.
        string rawResponse = await PostJsonAsync(endpoint, "{}", idToken);

        // JsonConvert.DeserializeObject throws on malformed input, which
        // surfaces here as an exception for the caller instead of a null.
        SubscriptionPlansResponse response;
        try
        {
            // JsonConvert is used here, not JsonUtility, because the response holds a list of
            // plans and a nested subscription object.
            response = JsonConvert.DeserializeObject<SubscriptionPlansResponse>(rawResponse);
        }
        catch (Exception parseError)
        {
            throw new Exception(
                "Couldn't parse subscription plans response. Raw: " + rawResponse,
                parseError);
        }

        // This is reached for an empty body or the literal null, where JsonConvert returns null
        // instead of throwing.
        if (response == null)
        {
            throw new Exception("Subscription plans response was empty. Raw: " + rawResponse);
        }

        // Coerce missing fields to empty containers so callers never
        // dereference null.
        if (response.plans == null)
        {
            response.plans = new List<SubscriptionPlanInfo>();
        }
        if (response.currentSubscription == null)
        {
            response.currentSubscription = new CurrentSubscriptionInfo();
        }

        return response;
    }

    public async Task<string> CreateCheckoutUrlAsync(string planKey)
    {
        string endpoint = CloudFunctionsBackend.Resolve(
            BackendService.Billing,
            SoftwareURLs.GetStripeCheckoutSessionUrl());

        if (string.IsNullOrWhiteSpace(endpoint))
        {
            throw new InvalidOperationException("Stripe checkoutSessionUrl is not set.");
        }

        // The key is checked after the endpoint, so a missing URL is reported first. Both checks
        // throw before any token or network call is made.
        if (string.IsNullOrWhiteSpace(planKey))
        {
            throw new ArgumentException("planKey is required.", nameof(planKey));
        }

        string idToken = await CloudFunctionsBackend.GetIdTokenAsync(BackendService.Billing, false);

        CheckoutPayload payload = new CheckoutPayload { priceKey = planKey };
        // JsonUtility serializes the public field, giving {"priceKey": planKey}.
        string rawResponse = await PostJsonAsync(endpoint, JsonUtility.ToJson(payload), idToken);

        // Only the url field is read. An absent or blank url becomes an exception instead of being
        // returned as an empty string.
        UrlResponse parsed = JsonUtility.FromJson<UrlResponse>(rawResponse);
        if (parsed == null || string.IsNullOrWhiteSpace(parsed.url))
        {
            throw new Exception("Checkout response missing 'url'. Raw: " + rawResponse);
        }

        return parsed.url;
    }

    public async Task<string> CreatePortalUrlAsync()
    {
        string endpoint = CloudFunctionsBackend.Resolve(
            BackendService.Billing,
            SoftwareURLs.GetStripeCustomerPortalUrl());

        if (string.IsNullOrWhiteSpace(endpoint))
        {
            throw new InvalidOperationException("Stripe customerPortalUrl is not set.");
        }

        string idToken = await CloudFunctionsBackend.GetIdTokenAsync(BackendService.Billing, false);

        // Portal endpoint takes an empty body, just auth.
        string rawResponse = await PostJsonAsync(endpoint, "{}", idToken);

        // Validation works the same way as for checkout; only the message differs.
        UrlResponse parsed = JsonUtility.FromJson<UrlResponse>(rawResponse);
        if (parsed == null || string.IsNullOrWhiteSpace(parsed.url))
        {
            throw new Exception("Portal response missing 'url'. Raw: " + rawResponse);
        }

        return parsed.url;
    }

    /// <summary>
    /// One POST with Content-Type: application/json + Authorization: Bearer.
    /// Throws on network error or non-2xx HTTP status.
    /// </summary>
    private static async Task<string> PostJsonAsync(string url, string jsonBody, string bearerToken)
    {
        using (UnityWebRequest req = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST))
        {
            // A null body is sent as {}.
            req.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jsonBody ?? "{}"));
            req.downloadHandler = new DownloadHandlerBuffer();
            req.SetRequestHeader("Content-Type", "application/json");
            req.SetRequestHeader("Authorization", "Bearer " + bearerToken);
            req.timeout = TIMEOUT_SECONDS;

            UnityWebRequestAsyncOperation operation = req.SendWebRequest();
            // The loop yields each pass until the request finishes, so the awaiting caller is not
            // blocked.
            while (!operation.isDone)
            {
                await Task.Yield();
            }

            // Result is Success only when the request completed without error. ProtocolError is
            // the only failure that carries a real HTTP status. For example, a 403 reply throws
            // with 403, while a connection or timeout failure throws with 0.
            bool transportError = req.result != UnityWebRequest.Result.Success;
            bool httpError = req.result == UnityWebRequest.Result.ProtocolError;
            // The body, status and result are copied into locals before Dispose, because the
            // request and its handlers are released at that point.
            string rawResponse = req.downloadHandler.text;
            long httpStatus = req.responseCode;

            req.Dispose();

            // Transport errors and HTTP errors both route through the
            // typed BillingApiException. The HTTP status is only attached
            // for protocol errors.
            if (transportError)
            {
                // The error code is taken from the body whenever the body is an {"error": ...}
                // envelope; otherwise it is null.
                throw new BillingApiException(
                    httpError ? httpStatus : 0,
                    TryParseErrorCode(rawResponse),
                    rawResponse);
            }

            return rawResponse;
        }
    }

    /// <summary>
    /// Reads the "error" field of a { "error": "..." } JSON envelope.
    /// Returns null for an empty body or when the body cannot be parsed.
    /// </summary>
    private static string TryParseErrorCode(string body)
    {
        if (string.IsNullOrWhiteSpace(body))
        {
            return null;
        }

        try
        {
            // A JSON object without an "error" field gives a null code. A body that is not a JSON
            // object, such as a plain-text page, throws here and is caught.
            ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(body);
            return error?.error;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Private response and request shapes for JsonUtility and JsonConvert. Each is marked
    /// Serializable with public fields whose names match the JSON keys exactly.
    /// </summary>
    [Serializable]
    private class ErrorResponse
    {
        public string error;
    }

    [Serializable]
    private class UrlResponse
    {
        public string url;
    }

    [Serializable]
    private class CheckoutPayload
    {
        public string priceKey;
    }
}
