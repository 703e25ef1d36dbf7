namespace JalteLio.Companion.Notifications;

/// <summary>
/// The fallback catalog - compiled into the binary so the companion always has something
/// sensible to fire, even when catalog.json is missing, corrupt, or fails resolution.
///
/// Every field here is a mirror of the matching entry in
/// jaltelio-signal-bus/team/catalog-contract.md. When the contract's examples change, this
/// file should change with them - it is the companion's private copy of the contract, not
/// a second source of truth. If this class and the contract ever disagree, the contract wins.
/// </summary>
internal sealed class BuiltInRuleSource : IRuleSource
{
    public string Name => "built-in";

    public IReadOnlyList<NotificationRule> GetRules() =>
    [
        // The daily cap comes from the daily limit, not this rule.
        // cooldownMinutes of 1440 (24h) is just a per-rule floor so this one never re-fires
        // within the same day.
        new()
        {
            // Ids are the keys in state.json and notification-prefs.json; renaming one drops its
            // cooldown, send count and user switch.
            Id = "daily-routine",
            Group = "routine",
            On = new[] { "clock.tick" },
            When = new[]
            {
                new RuleCondition { Key = "time.hour",   Op = ConditionOperator.GreaterThan, Value = "9" },
                new RuleCondition { Key = "time.hour",   Op = ConditionOperator.LessThan, Value = "22" },
                new RuleCondition { Key = "app.running", Op = ConditionOperator.IsFalse },
            },
            Title           = "COMPANION.DAILY_TITLE",
            Body            = "COMPANION.DAILY_BODY",
            CooldownMinutes = 1440,
            Priority        = 10,
        },

        // Best moment for a quiz. No conditions - the signal is the condition.
        // ignoresDailyLimit: queue rules only fire when someone is actually
        // queueing, so they shouldn't burn the daily guardrail.
        // cooldownMinutes 0 = eligible every time league.client.opened is seen;
        // maxSends can still cap total lifetime sends.
        new()
        {
            Id = "train-while-you-queue",
            Group = "league",
            On = new[] { "league.client.opened" },
            Title              = "COMPANION.QUEUE_TITLE",
            Body               = "COMPANION.QUEUE_BODY",
            IgnoresDailyLimit  = true,
            Priority           = 10,
        },

        // Best moment for another quiz. delaySeconds: 90 so it clears the results screen before
        // the toast. ignoresDailyLimit because game-end signals are outcome-driven - one fires
        // per match, the same as the queue hook. cooldownMinutes 60 is a floor between sends.
        new()
        {
            Id = "train-after-game",
            Group = "league",
            On = new[] { "league.game.ended" },
            When = new[]
            {
                // Defensive: the signal itself already means gameRunning just went false, but
                // both flags are checked anyway.
                new RuleCondition { Key = "league.gameRunning", Op = ConditionOperator.IsFalse },
                new RuleCondition { Key = "app.running",        Op = ConditionOperator.IsFalse },
            },
            Title             = "COMPANION.POST_GAME_TITLE",
            Body              = "COMPANION.POST_GAME_BODY",
            DelaySeconds      = 90,
            CooldownMinutes   = 60,
            IgnoresDailyLimit = true,
            Priority          = 10,
        },
    ];
}
