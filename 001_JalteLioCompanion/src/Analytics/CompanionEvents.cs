/*
 * Event names that the companion's analytics reporter hands to its analytics client, one per kind
 * of measured moment, each prefixed "companion_".
 */
namespace JalteLio.Companion.Analytics;

/// <summary>Event names for what only the companion can see — the panels on the desktop.</summary>
internal static class CompanionEvents {
    public const string TEST = "companion_test";
    public const string SESSION_START = "companion_session_start";
    /// <summary>
    /// Sent blocking with a two-second cap, so it can still go out while the app quits.
    /// </summary>
    public const string QUIT = "companion_quit";
    public const string NOTIFICATION_SHOWN = "companion_notification_shown";
    /// <summary>
    /// Sent at most once per rule and reason per local day; repeats are dropped before the client
    /// sees them.
    /// </summary>
    public const string NOTIFICATION_BLOCKED = "companion_notification_blocked";
    public const string NOTIFICATION_CLICKED = "companion_notification_clicked";
    public const string NOTIFICATION_DISMISSED = "companion_notification_dismissed";
    public const string APP_OPENED = "companion_app_opened";
    public const string SETTINGS_CHANGED = "companion_settings_changed";
    public const string LOCALIZATION_MISSING_COPY = "companion_localization_missing_copy";
    public const string LOCALIZATION_THROTTLED = "companion_localization_throttled";
}
