namespace JalteLio.Companion.Notifications;

/// <summary>
/// The notification GROUPS the companion knows about at v1 - groups for technical purposes,
/// to make the rule list easier to parse, e.g. league, routine, etc.
///
/// Ids are stable protocol; the user-facing NAME is a locale key (see SettingCopyKeys). Adding
/// a group here is only half of it - add its copy keys to the locales too or the
/// settings window shows the raw id in its place.
/// </summary>
internal static class NotificationGroups
{
    public const string LEAGUE = "league";
    public const string ROUTINE = "routine";
    public const string TRAINING = "training";
    public const string SYSTEM = "system";
    public const string OTHER = "other";

    /// <summary>
    /// No group - a notification with no group is switched only by its own check box.
    /// </summary>
    public const string NONE = "";

    /// <summary>
    /// Display order at v1. A list, not an enum, on purpose: any id NOT in it still works -
    /// it just sorts after these.
    /// </summary>
    public static readonly string[] All =
        { LEAGUE, ROUTINE, TRAINING, SYSTEM, OTHER };

    /// <summary>
    /// A group's position in All; groups this build doesn't know sort last.
    /// </summary>
    public static int OrderOf(string groupId)
    {
        int index = Array.IndexOf(All, groupId);
        // Unknown ids all share the last place, All.Length, and keep their relative order under a
        // stable sort.
        return index >= 0 ? index : All.Length;
    }

    /// <summary>
    /// Whitespace-only counts as no group too, not as a group id.
    /// </summary>
    public static bool IsNone(string groupId) => string.IsNullOrWhiteSpace(groupId);
    /// <summary>
    /// Folds null and whitespace to NONE, so one blank id covers them all.
    /// </summary>
    public static string Normalize(string groupId) => IsNone(groupId) ? NONE : groupId;
}
