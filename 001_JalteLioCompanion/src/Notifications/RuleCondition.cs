using System.Text.Json.Serialization;

namespace JalteLio.Companion.Notifications;

/// <summary>The operators a "when" clause can use.</summary>
internal enum ConditionOperator
{
    /// <summary>
    /// Read by name through JsonStringEnumConverter; renaming a member breaks existing catalogs.
    /// </summary>
    Exists,
    NotExists,
    IsTrue,
    IsFalse,
    Equals,
    NotEquals,
    GreaterThan,
    LessThan
}

/// <summary>
/// One "when" clause - the same structure used by catalog.json (version 1).
/// See team/catalog-contract.md.
/// </summary>
internal sealed class RuleCondition
{
    /// <summary>Context key to read from the snapshot, e.g. "league.gameRunning", "time.hour".</summary>
    public string Key { get; set; } = "";

    /// <summary>
    /// The string converter lets catalogs write "op" as a name instead of a number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ConditionOperator Op { get; set; }

    /// <summary>
    /// Compared case-insensitively as text for Equals/NotEquals; both sides are parsed as numbers
    /// for GreaterThan/LessThan, which is why time.hour works without a special case.
    /// </summary>
    public string Value { get; set; }

    public override string ToString() => $"{Key} {Op} {Value}";
}

/// <summary>
/// Checks a rule's conditions against one snapshot. Kept separate from NotificationRule so
/// the same evaluator can serve conditions that aren't rule-specific.
/// </summary>
internal static class RuleEvaluator
{
    /// <summary>
    /// True when every condition of the rule holds; otherwise failedOn describes the first
    /// condition that didn't.
    /// </summary>
    public static bool Passes(NotificationRule rule, Context.ContextSnapshot context, out string failedOn)
    {
        // An empty When passes at once with failedOn null; otherwise it stops at the first
        // failure, in catalog order.
        foreach (var condition in rule.When)
        {
            if (!Passes(condition, context))
            {
                failedOn = condition.ToString();
                return false;
            }
        }
        failedOn = null;
        return true;
    }

    /// <summary>
    /// An operator outside the enum fails the condition instead of throwing.
    /// </summary>
    private static bool Passes(RuleCondition condition, Context.ContextSnapshot context) =>
        condition.Op switch
        {
            ConditionOperator.Exists    => context.Has(condition.Key),
            ConditionOperator.NotExists => !context.Has(condition.Key),
            ConditionOperator.IsTrue    => context.GetBool(condition.Key, false),
            ConditionOperator.IsFalse   => !context.GetBool(condition.Key, true),
            ConditionOperator.Equals    => StringEquals(context.GetString(condition.Key), condition.Value),
            ConditionOperator.NotEquals => !StringEquals(context.GetString(condition.Key), condition.Value),
            ConditionOperator.GreaterThan => Compare(context, condition) > 0,
            ConditionOperator.LessThan => Compare(context, condition) < 0,
            _ => false,
        };

    private static bool StringEquals(string actual, string expected) =>
        string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Returns the comparison result, or null when either side isn't numeric - a comparison
    /// against a key that isn't present fails the condition cleanly instead of throwing,
    /// which keeps one bad rule from breaking the whole tick.
    /// </summary>
    private static int? Compare(Context.ContextSnapshot context, RuleCondition condition)
    {
        var actual = context.GetString(condition.Key);
        if (actual is null || condition.Value is null)
            return null;

        // Invariant culture, so "9.5" parses the same on every system locale.
        if (!double.TryParse(actual, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var actualNumber)
            || !double.TryParse(condition.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var expectedNumber))
        {
            return null;
        }

        return actualNumber.CompareTo(expectedNumber);
    }
}
