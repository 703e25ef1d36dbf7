namespace JalteLio.Companion.Analytics;

/// <summary>What a companion_settings_changed event is about.</summary>
internal static class SettingNames {
    /// <summary>
    /// Sent as the setting parameter, with the value as the string "true" or "false".
    /// </summary>
    public const string AUTOSTART = "autostart";
    public const string NOTIFICATIONS = "notifications";
}
