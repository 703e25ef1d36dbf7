namespace JalteLio.Companion;

/// <summary>
/// Keys present on every toast launch argument. A toast button carries these back to the companion,
/// which is how a click on a panel from seconds ago can still be told apart from the current one.
/// </summary>
internal static class ToastArgumentKeys {
    public const string NOTIFICATION_ID = "notificationId";
    public const string ACTION = "action";
    /// <summary>
    /// The firing id is what resolves a click to its rule and display time; without it, no click is
    /// reported.
    /// </summary>
    public const string FIRING_ID = "firingId";
}
