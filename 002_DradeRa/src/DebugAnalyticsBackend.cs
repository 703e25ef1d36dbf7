using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Local-only backend that never sends anything off the device. It logs the analytics events it
/// receives to the Unity Console so instrumentation can be verified without any backend or
/// network connection.
/// </summary>
public class DebugAnalyticsBackend : IAnalyticsBackend
{
    private bool _consent;
    private string _userId;

    public Task InitializeAsync()
    {
        Debug.Log("[Analytics] DebugAnalyticsBackend initialized (no data is sent anywhere).");
        return Task.CompletedTask;
    }

    public void SetConsent(bool granted)
    {
        _consent = granted;
        Debug.Log($"[Analytics] Consent set to {granted}.");
    }

    public void SetUserId(string userId)
    {
        _userId = userId;
        Debug.Log($"[Analytics] UserId set to '{userId}'.");
    }

    public void Record(AnalyticsEventData analyticsEvent)
    {
        StringBuilder log = new StringBuilder("[Analytics]");
        // Without consent events are still logged, tagged "[no-consent]", because this backend
        // keeps everything on the device.
        if (!_consent)
        {
            log.Append("[no-consent]");
        }
        log.Append(' ').Append(analyticsEvent.Name);
        if (!string.IsNullOrEmpty(_userId))
        {
            log.Append(" (uid=").Append(_userId).Append(')');
        }
        if (analyticsEvent.Parameters != null)
        {
            log.Append(" { ");
            foreach (var kvp in analyticsEvent.Parameters)
            {
                // Each value is appended through its ToString, so nested objects show only their
                // type name.
                log.Append(kvp.Key).Append('=').Append(kvp.Value).Append("; ");
            }
            log.Append('}');
        }
        Debug.Log(log.ToString());
    }

    public void Flush()
    {
        Debug.Log("[Analytics] Flush requested.");
    }
}
