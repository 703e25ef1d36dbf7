using UnityEngine;

/// <summary>
/// Hooks the Unity application-quit event so the abandoned-training marker can be recorded and
/// the pending events flushed before the process exits.
/// </summary>
public class AnalyticsLifecycle : MonoBehaviour
{
    private void OnApplicationQuit()
    {
        // The abandoned-training marker is recorded before the flush so that it is part of the
        // events sent.
        AnalyticsUg.TrainingAbandonedOnQuit();
        AnalyticsUg.Flush();
    }
}
