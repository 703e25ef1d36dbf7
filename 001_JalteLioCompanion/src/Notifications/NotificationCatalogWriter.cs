using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalteLio.Companion.Notifications;

/// <summary>
/// Publishes what the companion actually knows how to notify about, so the tray's settings
/// window can offer a switch for each thing it can do.
///
/// Because notifications come from an internet-updated catalog, the SET of rules is unbounded -
/// so the switches are generated from it, never hardcoded. Rules that aren't in the rule source
/// are never written here.
/// </summary>
internal static class NotificationCatalogWriter
{
    /// <summary>Bumped when catalog.json's shape changes in a breaking way.</summary>
    public const int CURRENT_VERSION = 1;

    /// <summary>
    /// Shares the catalog.json file name; what it holds is written only by Write here.
    /// </summary>
    private static readonly JsonStore<CatalogFile> _store =
        new("catalog.json", "notification catalog");

    /// <summary>Absolute path of catalog.json.</summary>
    public static string CatalogPath => _store.FilePath;

    /// <summary>
    /// Writes catalog.json from the loaded rules. Fail-soft like everything else the companion
    /// persists: a failed write is logged and skipped, never thrown.
    ///
    /// Switchable rules only. A rule with UserEditable false is explicitly off-limits to the UI -
    /// offering a switch there would just be a lie, since its own switch is never consulted.
    /// </summary>
    public static void Write(IReadOnlyList<NotificationRule> rules)
    {
        var file = Build(rules);
        var serialized = _store.Serialize(file);

        // Written on every apply, but rewritten only when it differs, so the file isn't
        // touched needlessly.
        if (_store.ReadText() == serialized)
            return;

        // WriteText returns false on failure, so the log line appears only when the file really
        // changed.
        if (_store.WriteText(serialized))
            Log.Info($"Notification catalog written: {file.Notifications.Count} notifications " +
                $"in {file.Groups.Count} group(s) -> {CatalogPath}");
    }

    private static CatalogFile Build(IReadOnlyList<NotificationRule> rules)
    {
        // Built from the same rules the companion will actually fire, ordered by group and then
        // by priority - so the UI lists what can happen, in the order it tends to.
        var switchable = rules
            .Where(rule => rule.Enabled && rule.UserEditable)
            .OrderBy(rule => NotificationGroups.OrderOf(NotificationGroups.Normalize(rule.Group)))
            .ThenByDescending(rule => rule.Priority)
            .ToList();

        // Ungrouped rules get no group entry, yet their own entries are still listed with group
        // "".
        var groupIds = switchable
            .Select(rule => NotificationGroups.Normalize(rule.Group))
            .Where(group => !NotificationGroups.IsNone(group))
            .Distinct(StringComparer.Ordinal)
            .OrderBy(NotificationGroups.OrderOf)
            .ToList();

        return new CatalogFile
        {
            Version = CURRENT_VERSION,
            CompanionVersion = typeof(NotificationCatalogWriter).Assembly.GetName().Version?.ToString() ?? "unknown",
            Groups = groupIds
                .Select((id, order) => new CatalogGroup
                {
                    Id = id,
                    Order = order,
                    TitleKey = SettingCopyKeys.GroupTitle(id),
                    DescriptionKey = SettingCopyKeys.GroupDescription(id),
                })
                .ToList(),
            Notifications = switchable
                .Select(rule => new CatalogEntry
                {
                    Id = rule.Id,
                    Group = NotificationGroups.Normalize(rule.Group),
                    TitleKey = SettingCopyKeys.RuleTitle(rule.Id),
                    DescriptionKey = SettingCopyKeys.RuleDescription(rule.Id),
                    DefaultEnabled = true,
                })
                .ToList(),
        };
    }

    /// <summary>
    /// catalog.json, as the tray settings window reads it. Version 1.
    ///
    ///   { "version": 1, "companionVersion": "4.2.3.0",
    ///     "groups":        [ { "id", "order", "titleKey", "descriptionKey" } ],
    ///     "notifications": [ { "id", "group", "titleKey", "descriptionKey", "defaultEnabled" } ] }
    ///
    /// Every notification here is switchable, and every entry's group id is in "groups" - both are
    /// guaranteed, not just hoped for: notifications come only from UserEditable rules, and the
    /// group list is computed from those same rules. Copy keys come from SettingCopyKeys.
    /// </summary>
    private sealed class CatalogFile                       // <- catalog.json (root)
    {
        public int Version { get; set; } = CURRENT_VERSION;
        public string CompanionVersion { get; set; } = "";
        public List<CatalogGroup> Groups { get; set; } = new();
        public List<CatalogEntry> Notifications { get; set; } = new();
    }

    private sealed class CatalogGroup                      // <- "groups" entries
    {
        public string Id { get; set; } = "";                // stable: league | routine | training | system | other
        public int Order { get; set; }                      // 0..n, for the UI's ordering. NOT "priority" -
                                                             // that is a NOTIFICATION's noisiness, not a group's list position
        public string TitleKey { get; set; } = "";          // <- SettingCopyKeys.GroupTitle
        public string DescriptionKey { get; set; } = "";    // <- SettingCopyKeys.GroupDescription
    }

    private sealed class CatalogEntry                      // <- "notifications" entries (per-rule switches)
    {
        public string Id { get; set; } = "";                // must match a rule id
        public string Group { get; set; } = "";             // must match a "groups[].id"
        public string TitleKey { get; set; } = "";          // <- SettingCopyKeys.RuleTitle
        public string DescriptionKey { get; set; } = "";    // <- SettingCopyKeys.RuleDescription
        public bool DefaultEnabled { get; set; } = true;    // always true
    }
}
