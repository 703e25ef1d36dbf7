namespace JalteLio.Companion.Notifications;

/// <summary>
/// How notification-group and notification ids map to LOCALE KEYS - so the settings UI can show
/// translated words for each switch. A mismatch here isn't a crash: the UI just falls back to
/// the raw id, which is why a wrong key is silent and easy to miss.
///
/// Ids are upper-cased and '-' / '.' become '_', matching the keys' own convention
/// (COMPANION.DAILY_TITLE).
/// </summary>
internal static class SettingCopyKeys
{
    private const string PREFIX = "COMPANION.";

    // ---- groups ----------------------------------------------------------

    public static string GroupTitle(string groupId) => PREFIX + "GROUP_" + Slug(groupId) + "_TITLE";
    /// <summary>
    /// "routine" gives "COMPANION.GROUP_ROUTINE_DESC".
    /// </summary>
    public static string GroupDescription(string groupId) => PREFIX + "GROUP_" + Slug(groupId) + "_DESC";

    // ---- individual notifications ----------------------------------------

    public static string RuleTitle(string ruleId) => PREFIX + "SETTING_" + Slug(ruleId) + "_TITLE";
    /// <summary>
    /// "train-after-game" gives "COMPANION.SETTING_TRAIN_AFTER_GAME_DESC".
    /// </summary>
    public static string RuleDescription(string ruleId) => PREFIX + "SETTING_" + Slug(ruleId) + "_DESC";

    /// <summary>
    /// Ids differing only in case, or in '-' versus '.' or '_', map to the same key.
    /// </summary>
    private static string Slug(string id) =>
        id.ToUpperInvariant().Replace('-', '_').Replace('.', '_');
}
