namespace JalteLio.Companion.Notifications;

/// <summary>
/// Notification vocabulary shared between the companion and the toasts it builds. Single source for
/// these strings so the companion cannot drift from what the toast builder emits.
/// </summary>
internal static class NotificationActions {
    /// <summary>
    /// Must match what the toast builder emits, because the action comes back in the toast's
    /// arguments.
    /// </summary>
    public const string OPEN = "open";
    public const string TRAIN = "train";
    public const string DISMISS = "dismiss";
    public const string OPEN_LOG = "open-log";
}
