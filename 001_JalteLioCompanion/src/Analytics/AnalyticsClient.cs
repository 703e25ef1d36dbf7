using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace JalteLio.Companion.Analytics;

/// <summary>
/// Sends companion events to the Unity Analytics collect endpoint for the configured project and environment.
///
/// It never throws into its caller: a tracking outage must not cost notifications. `RecordBlocking` exists
/// for the moments when the process is about to exit and a fire-and-forget send would be cut off.
/// </summary>
internal sealed class AnalyticsClient
{
    private const string COLLECT_URL = "https://collect.analytics.unity3d.com/api/analytics/collect/v1/projects/{0}/environments/{1}";

    /// <summary>
    /// Millisecond timestamp with the local offset, e.g. "2024-01-02 13:04:05.123 +01:00",
    /// formatted with the invariant culture.
    /// </summary>
    private const string TIMESTAMP_FORMAT = "yyyy-MM-dd HH:mm:ss.fff zzz";

    private static readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(15) };

    private readonly CompanionConfig _config;
    private readonly AnalyticsIdentity _identity;

    public AnalyticsClient(CompanionConfig config, AnalyticsIdentity identity)
    {
        _config = config;
        _identity = identity;
    }

    /// <summary>Nothing is sent unless analytics is enabled and a project and environment are set.</summary>
    public bool IsConfigured =>
        _config.AnalyticsEnabled
        && !string.IsNullOrWhiteSpace(_config.AnalyticsProjectId)
        && !string.IsNullOrWhiteSpace(_config.AnalyticsEnvironment);

    /// <summary>
    /// Background send. Callers deliberately do NOT wait on this, so the network never sits on the
    /// notification path.
    /// </summary>
    public void Record(string eventName, IReadOnlyDictionary<string, object?>? parameters = null)
    {
        // The task is discarded; RecordAsync catches its own errors, so nothing goes unobserved.
        _ = RecordAsync(eventName, parameters);
    }

    /// <summary>
    /// Sends one event and waits for it. <paramref name="timeout"/> is a WAIT BUDGET, not a transport one:
    /// the HTTP client keeps its own 15 seconds, so a timed-out wait leaves the send to finish in the
    /// background.
    /// </summary>
    public void RecordBlocking(string eventName, IReadOnlyDictionary<string, object?>? parameters, TimeSpan timeout)
    {
        try
        {
            // Wait returns false on timeout and the send keeps running; only the wait is
            // abandoned.
            RecordAsync(eventName, parameters).Wait(timeout);
        }
        catch (Exception exception)
        {
            Log.Error($"Analytics: '{eventName}' failed on the way out.", exception);
        }
    }

    /// <returns>True when Unity accepted the event. The event name and status code are logged either way.</returns>
    public async Task<bool> RecordAsync(
        string eventName,
        IReadOnlyDictionary<string, object?>? parameters = null,
        CancellationToken cancellation = default)
    {
        if (!IsConfigured)
        {
            Log.Info($"Analytics disabled or unconfigured - '{eventName}' not sent.");
            return false;
        }

        try
        {
            string url = string.Format(
                CultureInfo.InvariantCulture,
                _config.AnalyticsCollectUrl ?? COLLECT_URL,
                _config.AnalyticsProjectId,
                _config.AnalyticsEnvironment);

            string payload = JsonSerializer.Serialize(BuildEvent(eventName, parameters));

            using var content = new StringContent(payload, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await _http.PostAsync(url, content, cancellation);

            // Only 200 and 204 count as accepted; any other status logs the response body.
            if (response.StatusCode is HttpStatusCode.OK or HttpStatusCode.NoContent)
            {
                Log.Info($"Analytics: '{eventName}' accepted ({_config.AnalyticsEnvironment}).");
                return true;
            }

            string body = await response.Content.ReadAsStringAsync(cancellation);
            Log.Warn($"Analytics: '{eventName}' rejected ({(int)response.StatusCode}). {body}");
            return false;
        }
        catch (Exception exception)
        {
            Log.Error($"Analytics: '{eventName}' failed to send.", exception);
            return false;
        }
    }

    private Dictionary<string, object?> BuildEvent(string eventName, IReadOnlyDictionary<string, object?>? parameters)
    {
        var fields = new Dictionary<string, object?>
        {
            ["eventName"] = eventName,
            ["userID"] = _identity.UserId,
            ["sessionID"] = _identity.SessionId,
            ["eventUUID"] = Guid.NewGuid().ToString(),
            ["eventTimestamp"] = DateTimeOffset.Now.ToString(TIMESTAMP_FORMAT, CultureInfo.InvariantCulture)
        };

        if (parameters == null)
        {
            return fields;
        }

        // Null values are dropped rather than sent as JSON null.
        var cleaned = new Dictionary<string, object?>();
        foreach ((string key, object? value) in parameters)
        {
            if (value != null)
            {
                cleaned[key] = value;
            }
        }

        // eventParams is omitted entirely when every parameter was null.
        if (cleaned.Count > 0)
        {
            fields["eventParams"] = cleaned;
        }

        return fields;
    }
}
