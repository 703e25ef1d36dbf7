using System.Text.Json.Serialization;

namespace JalteLio.Companion.Notifications;

/// <summary>
/// One rule from the catalog: "when this signal fires, and these conditions hold, show this notification."
///
/// Wire contract for catalog.json (version 1):
///
///   Rule -> "notifications" entry:
///     { "id", "group", "on": [signal names], "when": [conditions],
///       "title", "body", "action": "open" | "train", "cooldownMinutes",
///       "delaySeconds"?, "maxSends"?, "ignoresDailyLimit"?, "priority", "userEditable"? }
///
///   Condition -> "when" entry (ALL of them must pass):
///     { "key", "op": "exists" | "notExists" | "isTrue" | "isFalse" | "equals" | "notEquals" | "greaterThan" | "lessThan" }
///     plus "value" for every op except exists / notExists / isTrue / isFalse.
///     Field names are camelCase, like every other data file companion reads.
///
/// A signal name matches a rule by EXACT string - no wildcards, no categories.
/// </summary>
internal sealed class NotificationRule
{
    /// <summary>Stable id - matches NotificationPreferences rules{} key.</summary>
    public string Id { get; set; } = "";

    /// <summary>NotificationPreferences group. groups{} key. "" or left unset = no group.</summary>
    public string Group { get; set; } = "";

    /// <summary>
    /// When false the user can't switch this rule off by itself: it gets no entry in the
    /// settings catalog and its own switch is ignored.
    /// </summary>
    public bool UserEditable { get; set; } = true;

    /// <summary>Signal names, matched by exact string.</summary>
    public string[] On { get; set; } = Array.Empty<string>();

    /// <summary>
    /// Evaluated against the snapshot delivered with the signal.
    /// Empty = fire unconditionally whenever the signal fires.
    /// </summary>
    public RuleCondition[] When { get; set; } = Array.Empty<RuleCondition>();

    /// <summary>
    /// May be a locale key (COMPANION.FOO) or literal text.
    /// </summary>
    public string Title { get; set; } = "";

    /// <summary>Same rules as Title - locale key or literal.</summary>
    public string Body { get; set; } = "";

    /// <summary>"open" or "train".</summary>
    public string Action { get; set; } = "open";

    /// <summary>An absent "enabled" means on - a missing field never silently removes a rule.</summary>
    public bool Enabled { get; set; } = true;

    /// <summary>Minimum real minutes between two sends of this rule. 0 = no time-based cooldown.</summary>
    public int CooldownMinutes { get; set; }

    /// <summary>
    /// How long a hit waits before the notification goes out - signals assert "now", and a
    /// notification shouldn't always. 0 = right away.
    /// </summary>
    public int DelaySeconds { get; set; }

    /// <summary>How many times this rule may ever fire. 0 = unlimited (the default).</summary>
    public int MaxSends { get; set; }

    /// <summary>
    /// When true, this rule ignores the daily notification limit AND doesn't
    /// count toward it. Use for rules that are the best moment to ping someone and only
    /// fire occasionally anyway - e.g. ping the instant the client opens.
    /// </summary>
    public bool IgnoresDailyLimit { get; set; }

    /// <summary>Higher = more likely to be the one notification that gets sent. 0 unless set.</summary>
    public int Priority { get; set; }

    /// <summary>
    /// Ordinal: "league.client.opened" doesn't match "League.Client.Opened". A disabled rule
    /// matches nothing.
    /// </summary>
    public bool Matches(string signalName) =>
        Enabled && On.Contains(signalName, StringComparer.Ordinal);
}
