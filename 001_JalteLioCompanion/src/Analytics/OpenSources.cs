namespace JalteLio.Companion.Analytics;

/// <summary>
/// Where an open came from, so a toast bringing someone in can be told apart from them going looking.
/// Shared with the engine's activation counter, which is the same distinction one step later.
/// </summary>
internal static class OpenSources {
    /// <summary>
    /// Sent as the source of companion_app_opened; the values must match the engine's activation
    /// counter.
    /// </summary>
    public const string TOAST = "toast";
    public const string TRAY_MENU = "tray-menu";
    public const string TRAY_DOUBLE_CLICK = "tray-doubleclick";
}
