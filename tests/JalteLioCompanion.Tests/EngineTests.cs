using JalteLio.Companion.Context;
using JalteLio.Companion.Localization;
using JalteLio.Companion.Notifications;
using JalteLio.Companion.Processing;
using JalteLio.Companion.Signals;
using Xunit;

namespace JalteLio.Companion.Tests;

/// <summary>The engine's switches, caps, cooldowns, suppression and copy rules.</summary>
public sealed class EngineTests : CompanionTest
{
    private sealed class Rules(params NotificationRule[] rules) : IRuleSource
    {
        public string Name => "test";
        public IReadOnlyList<NotificationRule> GetRules() => rules;
    }

    private sealed class Shown : INotifier
    {
        public List<Notification> All { get; } = [];
        public event Action<Notification, string>? Dismissed;
        public void Show(Notification notification) => All.Add(notification);
    }

    private sealed class Copy : ILocalizer
    {
        public string? Find(string key, string language) => key.StartsWith("T.") ? "text " + key : null;
    }

    private sealed class Values(Dictionary<string, object?> values) : IContextProvider
    {
        public string Name => "test";
        public void Contribute(IDictionary<string, object?> target)
        {
            foreach (var pair in values)
                target[pair.Key] = pair.Value;
        }
    }

    private readonly Shown _shown = new();
    private readonly List<string> _blocked = [];
    private readonly Dictionary<string, object?> _context = new();
    private readonly CompanionConfig _config = new() { MaxNotificationsPerDay = 1, ReportConditionFailures = true };
    private NotificationPreferences _preferences = null!;
    private SuppressionPolicy _suppression = null!;

    private static NotificationRule Rule(string id, string signal, int priority = 0) =>
        new() { Id = id, On = [signal], Title = "T.title", Body = "T.body", Priority = priority, IgnoresDailyLimit = true };

    private NotificationEngine Engine(params NotificationRule[] rules)
    {
        _preferences = NotificationPreferences.Load();
        _suppression = new SuppressionPolicy(_config);
        var engine = new NotificationEngine(_config, new ContextHub().Add(new Values(_context)), [new Rules(rules)],
            _shown, _suppression, _preferences, new Copy());
        engine.Blocked += blocked => _blocked.Add(blocked.RuleId + ":" + blocked.Reason);
        return engine;
    }

    private List<string> Fired => _shown.All.Select(n => n.Id).ToList();

    [Fact]
    public void Cooldown_EndsTheSignal_WhileAUserSwitchPassesItToTheNextRule()
    {
        var first = Rule("first", "s", priority: 10);
        first.CooldownMinutes = 60;
        var engine = Engine(first, Rule("second", "s"));

        engine.OnSignal(new Signal("s"));
        engine.OnSignal(new Signal("s"));
        Assert.Equal(["first"], Fired);
        Assert.Equal(["first:cooldown"], _blocked);

        _preferences.SetRule("first", false);
        engine.OnSignal(new Signal("s"));
        Assert.Equal(["first", "second"], Fired);
        Assert.Contains("first:user_disabled", _blocked);
    }

    [Fact]
    public void Caps_DailyLimitHoldsOnlyCountingRules_AndMaxSendsHoldsForever()
    {
        var counting = Rule("counting", "a");
        counting.IgnoresDailyLimit = false;
        var other = Rule("other", "b");
        other.IgnoresDailyLimit = false;
        var once = Rule("once", "c");
        once.MaxSends = 1;
        var engine = Engine(counting, other, once);

        foreach (var name in new[] { "a", "b", "c", "c" })
            engine.OnSignal(new Signal(name));

        Assert.Equal(["counting", "once"], Fired);
        Assert.Equal(["other:daily_limit", "once:max_sends"], _blocked);
    }

    [Fact]
    public void Suppression_PauseFirst_ThenARunningGameWhenTheSettingAsks()
    {
        var engine = Engine(Rule("rule", "s"));
        _context[ContextKeys.LEAGUE_GAME_RUNNING] = true;
        _suppression.IsPaused = true;
        engine.OnSignal(new Signal("s"));
        _suppression.IsPaused = false;
        engine.OnSignal(new Signal("s"));
        _config.SuppressNotificationsInGame = false;
        engine.OnSignal(new Signal("s"));

        Assert.Equal(["rule:suppressed_paused", "rule:suppressed_in_game"], _blocked);
        Assert.Equal(["rule"], Fired);
    }

    [Fact]
    public void MissingCopyAndUnresolvedTokens_StaySilent()
    {
        var uncopied = Rule("uncopied", "s", priority: 2);
        uncopied.Title = "COMPANION.NOT_IN_SHEET";
        var token = Rule("token", "s", priority: 1);
        token.Body = "T.{player.lastTraining}";
        var engine = Engine(uncopied, token);

        engine.OnSignal(new Signal("s"));

        Assert.Empty(_shown.All);
        Assert.Equal(["uncopied:missing_copy", "token:unresolved_token"], _blocked);
        Assert.Equal(["COMPANION.NOT_IN_SHEET"], engine.FindMissingCopy("en"));
    }

    [Fact]
    public void ConditionFailures_AreReportedOnlyWhenTheSettingAsks()
    {
        var rule = Rule("rule", "s");
        rule.When = [new RuleCondition { Key = ContextKeys.TIME_HOUR, Op = ConditionOperator.GreaterThan, Value = "9" }];
        var engine = Engine(rule);
        _context[ContextKeys.TIME_HOUR] = "not a number";
        engine.OnSignal(new Signal("s"));
        _config.ReportConditionFailures = false;
        engine.OnSignal(new Signal("s"));
        _context[ContextKeys.TIME_HOUR] = 10;
        engine.OnSignal(new Signal("s"));

        Assert.Equal(["rule:condition_failed"], _blocked);
        Assert.Equal(["rule"], Fired);
    }

    [Fact]
    public void DelayedRule_IsCheckedAgainWhenItsDelayElapses()
    {
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        var rule = Rule("later", "s");
        rule.DelaySeconds = 1;
        var engine = Engine(rule);

        engine.OnSignal(new Signal("s"));
        engine.OnSignal(new Signal("s"));
        _suppression.IsPaused = true;
        Assert.True(PumpUntil(() => _blocked.Count == 2));

        Assert.Empty(_shown.All);
        Assert.Equal(["later:already_pending", "later:delay_expired"], _blocked);
    }
}
