using System.Threading.Tasks;
using UnityEngine;
using Unity.Services.Analytics;
using Unity.Services.Core;
using Unity.Services.Core.Environments;

/// <summary>
/// Unity Gaming Services Analytics backend.
/// </summary>
public class UgsAnalyticsBackend : IAnalyticsBackend
{
    private bool _initialized;
    private bool _consentGranted;

    public async Task InitializeAsync()
    {
        var environment = GetEnvironmentName();
        // The environment must be set before the services initialize; Beta maps to "beta", Live to
        // "production", anything else to "dev".
        await UnityServices.InitializeAsync(new InitializationOptions().SetEnvironmentName(environment));

        _initialized = true;
        Debug.Log($"[Analytics] UGS Analytics initialized (environment: {environment}).");

        // Collection must remain OFF until consent is explicitly granted. If consent was already
        // granted before initialization completed, start it now.
        if (_consentGranted)
        {
            // Consent given before initialization is only remembered, so collection begins here.
            AnalyticsService.Instance.StartDataCollection();
        }
    }

    /// <summary>
    /// Maps the app build type to a UGS environment; any other build type maps to "dev".
    /// </summary>
    private static string GetEnvironmentName()
    {
        switch (VersionUtilities.GetCurrentBuildType())
        {
            case BuildType.Beta:
                return "beta";
            case BuildType.Live:
                return "production";
            default:
                return "dev";
        }
    }

    public void SetConsent(bool granted)
    {
        // The consent flag is stored even before initialization so that InitializeAsync can apply
        // it later.
        _consentGranted = granted;

        // StartDataCollection/StopDataCollection are only called once initialized.
        if (!_initialized)
        {
            return;
        }

        if (granted)
        {
            AnalyticsService.Instance.StartDataCollection();
        }
        else
        {
            AnalyticsService.Instance.StopDataCollection();
        }
    }

    public void SetUserId(string userId)
    {
        // The id is set directly on UnityServices, with no check that initialization has happened.
        UnityServices.ExternalUserId = userId;
    }

    public void Record(AnalyticsEventData analyticsEvent)
    {
        // No calls while uninitialized or without consent: events must never reach the SDK then.
        if (!_initialized || !_consentGranted)
        {
            return;
        }

        var customEvent = new CustomEvent(analyticsEvent.Name);
        if (analyticsEvent.Parameters != null)
        {
            foreach (var kvp in analyticsEvent.Parameters)
            {
                customEvent.Add(kvp.Key, kvp.Value);
            }
        }
        AnalyticsService.Instance.RecordEvent(customEvent);
    }

    public void Flush()
    {
        // Flushing follows the same rule as Record, so nothing is sent without both initialization
        // and consent.
        if (!_initialized || !_consentGranted)
        {
            return;
        }
        AnalyticsService.Instance.Flush();
    }
}
