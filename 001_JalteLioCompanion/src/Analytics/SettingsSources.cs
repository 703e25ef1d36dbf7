namespace JalteLio.Companion.Analytics;

/// <summary>
/// Who wrote a setting, so a change made inside the game's own menu can be told apart from one made
/// through the companion's tray — the two write the same storage and only this distinguishes them.
/// </summary>
internal static class SettingsSources {
    public const string COMPANION = "companion";
    /// <summary>
    /// ReportSettingChanged never sends this value; it always marks writes as COMPANION.
    /// </summary>
    public const string ENGINE = "engine";
}
