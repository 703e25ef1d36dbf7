/*
 * Decides, for each incoming signal, which single rule, if any, becomes a shown notification.
 * Rules are gathered from the sources when the engine is constructed and on each reload,
 * de-duplicated by id and sorted by priority, highest first. OnSignal tries the matching rules in
 * that order against one context snapshot, and TryFire runs each rule through a fixed chain of
 * checks (user preference, conditions, send limit, cooldown, daily limit, delay, suppression, copy
 * and tokens) before recording the send and showing it. A delayed rule waits on its own timer and
 * is checked again with a fresh snapshot when the timer ticks. Outcomes leave through the
 * SignalIgnored, Fired and Blocked events.
 */
using JalteLio.Companion.Context;
using JalteLio.Companion.Localization;
using JalteLio.Companion.Notifications;
using JalteLio.Companion.Signals;

namespace JalteLio.Companion.Processing;

/// <summary>
/// Turns signals into notifications by asking every <see cref="IRuleSource"/> for its rules.
/// </summary>
internal sealed class NotificationEngine
{
    private readonly CompanionConfig _config;
    private readonly ContextHub _context;
    private readonly List<IRuleSource> _ruleSources;
    private readonly INotifier _notifier;
    private readonly SuppressionPolicy _suppression;
    private readonly NotificationPreferences _preferences;
    private readonly ILocalizer _localizer;
    /// <summary>
    /// Loaded once when the engine is built and shared by every rule; the send limit, cooldown and
    /// daily limit checks all read it, and each successful firing writes to it.
    /// </summary>
    private readonly NotificationState _state = NotificationState.Load();
    /// <summary>
    /// Holds at most one waiting timer per rule id, compared ordinally; an entry exists only
    /// between Schedule and the timer's tick or a cancel.
    /// </summary>
    private readonly Dictionary<string, System.Windows.Forms.Timer> _pending = new(StringComparer.Ordinal);
    /// <summary>
    /// Replaced as a whole on each reload, so OnSignal's ToList over it is unaffected by a reload
    /// that happens mid-signal.
    /// </summary>
    private List<NotificationRule> _rules = [];

    public NotificationEngine(
        CompanionConfig config,
        ContextHub context,
        IEnumerable<IRuleSource> ruleSources,
        INotifier notifier,
        SuppressionPolicy suppression,
        NotificationPreferences preferences,
        ILocalizer localizer)
    {
        _config = config;
        _context = context;
        _ruleSources = ruleSources.ToList();
        // Taken from the list as it was at construction; later reloads do not change it.
        RuleSourceNames = _ruleSources.Select(source => source.Name).ToList();
        _notifier = notifier;
        _suppression = suppression;
        _preferences = preferences;
        _localizer = localizer;
        // Runs last so that every field it touches, including the pending-timer map, is already
        // set.
        ReloadRules();
    }

    public IReadOnlyList<NotificationRule> Rules => _rules;

    public IReadOnlyList<string> RuleSourceNames { get; }

    /// <summary>Reads rules again from every source.</summary>
    public void ReloadRules()
    {
        // A timer still waiting on a rule set that no longer exists would fire against the wrong one.
        CancelPending();
        // A rule carried by more than one source is taken from the last source that carries it.
        var rulesById = new List<NotificationRule>();
        foreach (var source in _ruleSources)
        {
            try
            {
                // A source that throws is logged and skipped, so the remaining sources still
                // contribute.
                var loaded = source.GetRules();
                rulesById.AddRange(loaded);
                Log.Info($"Rule source '{source.Name}' contributed {loaded.Count} rules.");
            }
            catch (Exception ex)
            {
                Log.Error($"Rule source '{source.Name}' failed.", ex);
            }
        }

        // GroupBy keeps groups in the order each id first appeared, and the priority sort is
        // stable. For example, if two rules have priority 5 and rule A was seen before rule B, A
        // is still tried before B.
        _rules = rulesById
            .GroupBy(rule => rule.Id, StringComparer.Ordinal)
            .Select(group => group.Last())
            .OrderByDescending(rule => rule.Priority)
            .ToList();
        Log.Info($"Engine ready with {_rules.Count} rules.");
    }

    public event Action<Signal>? SignalIgnored;

    public event Action<NotificationFired>? Fired;

    public event Action<NotificationBlocked>? Blocked;

    public void OnSignal(Signal signal)
    {
        // Matching keeps the priority order of _rules, so the loop below tries the
        // highest-priority rule first.
        var matching = _rules.Where(rule => rule.Matches(signal.Name)).ToList();
        if (matching.Count == 0)
        {
            SignalIgnored?.Invoke(signal);
            return;
        }

        // One snapshot is captured per signal and shared by every rule tried for it, so all of
        // them are judged against the same moment.
        var context = _context.Capture();
        foreach (var rule in matching)
        {
            var result = TryFire(rule, context, signal, matching.Count);
            // At most one rule acts on a signal. A rule that has been scheduled also ends the
            // search, even though it may later be dropped.
            if (result is FireResult.Fired or FireResult.Scheduled)
                return;
            // A cooldown or suppression on a higher rule stops lower rules from firing on this
            // signal. The other blocks let the next rule be tried.
            if (result == FireResult.StopSignal)
                break;
        }

        // Reached both when every rule was blocked and when the loop broke, so the ignored event
        // can follow one or more Blocked events.
        SignalIgnored?.Invoke(signal);
    }

    private enum FireResult
    {
        Fired,
        Scheduled,
        TryNext,
        StopSignal
    }

    private FireResult TryFire(
        NotificationRule rule,
        ContextSnapshot context,
        Signal signal,
        int competingRuleCount,
        bool ignoreDelay = false,
        bool reportBlocks = true)
    {
        if (!_preferences.IsRuleEnabled(rule))
        {
            Log.Info($"Rule '{rule.Id}' skipped on {signal.Name}: turned off by the user.");
            Report(rule, signal, "user_disabled", context, reportBlocks);
            return FireResult.TryNext;
        }

        if (!RuleEvaluator.Passes(rule, context, out var failure))
        {
            Log.Info($"Rule '{rule.Id}' skipped on {signal.Name}: condition failed ({failure}).");
            Report(rule, signal, "condition_failed", context, reportBlocks);
            return FireResult.TryNext;
        }

        // Unlike a cooldown, a spent send limit lets a lower-priority rule take the signal.
        if (_state.HasHitSendLimit(rule.Id, rule.MaxSends))
        {
            Log.Info($"Rule '{rule.Id}' skipped on {signal.Name}: already sent {rule.MaxSends} time(s).");
            Report(rule, signal, "max_sends", context, reportBlocks);
            return FireResult.TryNext;
        }

        if (_state.IsCoolingDown(rule.Id, rule.CooldownMinutes, out var remaining))
        {
            Log.Info($"Rule '{rule.Id}' would have fired on {signal.Name} but is cooling down for {remaining.TotalMinutes:F0} more min.");
            Report(rule, signal, "cooldown", context, reportBlocks);
            return FireResult.StopSignal;
        }

        // A rule that ignores the daily limit is never stopped by this check.
        if (!rule.IgnoresDailyLimit && _state.HasHitDailyLimit(_config.MaxNotificationsPerDay))
        {
            Log.Info($"Rule '{rule.Id}' skipped on {signal.Name}: daily limit of {_config.MaxNotificationsPerDay} reached.");
            Report(rule, signal, "daily_limit", context, reportBlocks);
            return FireResult.TryNext;
        }

        // The delay check runs before suppression and copy lookup, so a delayed rule meets those
        // checks only when its timer ticks.
        if (!ignoreDelay && rule.DelaySeconds > 0)
        {
            Schedule(rule, signal, context, competingRuleCount);
            return FireResult.Scheduled;
        }

        var suppressed = _suppression.GetBlockReason(context);
        if (suppressed is not null)
        {
            Log.Info($"Rule '{rule.Id}' suppressed on {signal.Name}: {SuppressionPolicy.Describe(suppressed)}.");
            Report(rule, signal, suppressed, context, reportBlocks);
            return FireResult.StopSignal;
        }

        // Copy is looked up only in this language. When the context gives no language, English is
        // used, and there is no fallback to another language if the key is missing.
        var language = context.GetString("player.language") ?? "en";
        var titleLine = FindCopy(rule.Title, language);
        var bodyLine = FindCopy(rule.Body, language);
        // Missing copy stays silent: no notification rather than a raw key.
        if (titleLine is null || bodyLine is null)
        {
            Report(rule, signal, BlockReasons.MISSING_COPY, context, reportBlocks);
            return FireResult.TryNext;
        }
        // An unresolved token is a broken notification; better nothing than "{missing.token}".
        if (!TokenRenderer.TryRender(titleLine, context, out var title) || !TokenRenderer.TryRender(bodyLine, context, out var body))
        {
            Log.Warn($"Rule '{rule.Id}' skipped on {signal.Name}: unresolved token.");
            Report(rule, signal, "unresolved_token", context, reportBlocks);
            return FireResult.TryNext;
        }

        var firingId = Notification.NewFiringId();
        // The second argument passes whether the rule is subject to the daily limit. SentToday
        // below is read after this call, so it already includes this firing.
        _state.RecordSent(rule.Id, !rule.IgnoresDailyLimit);
        _notifier.Show(new Notification(rule.Id, title, body, rule.Action, firingId));
        Log.Info($"Rule '{rule.Id}' fired on {signal.Name}.");
        Fired?.Invoke(new NotificationFired(
            RuleId: rule.Id,
            FiringId: firingId,
            Signal: signal.Name,
            WasDelayed: ignoreDelay,
            DelaySeconds: rule.DelaySeconds,
            SentToday: _state.SentToday,
            Priority: rule.Priority,
            CompetingRuleCount: competingRuleCount,
            Context: context));
        return FireResult.Fired;
    }

    private string? FindCopy(string key, string language)
    {
        var found = _localizer.Find(key, language);
        if (found is not null)
            return found;

        Log.Warn($"No '{language}' copy for '{key}' - the notification stays silent.");
        return null;
    }

    private void Report(NotificationRule rule, Signal signal, string reason, ContextSnapshot context, bool report)
    {
        // Condition failures are frequent, so they are only reported when the config asks for them.
        if (!report || (reason == "condition_failed" && !_config.ReportConditionFailures))
            return;
        Blocked?.Invoke(new NotificationBlocked(rule.Id, signal.Name, reason, context));
    }

    /// <summary>
    /// Waits out a rule's delay, then fires it - as long as it still applies then.
    ///
    /// A signal is not a reservation: everything the rule was checked against at arrival
    /// is checked again when the delay has elapsed.
    /// </summary>
    private void Schedule(NotificationRule rule, Signal signal, ContextSnapshot context, int competingRuleCount)
    {
        // A second matching signal while the rule waits does not restart or stack the delay. The
        // first timer stays, and the new signal is reported regardless of the report flag.
        if (_pending.ContainsKey(rule.Id))
        {
            Log.Info($"Rule '{rule.Id}' is already pending, ignoring {signal.Name}.");
            Report(rule, signal, "already_pending", context, report: true);
            return;
        }

        var timer = new System.Windows.Forms.Timer
        {
            Interval = Math.Clamp(rule.DelaySeconds, 1, 86_400) * 1000,
        };
        // The timer is stopped and disposed on its first tick, so each scheduled rule fires at
        // most once. Its entry is removed before firing so that a later signal can schedule the
        // rule again.
        timer.Tick += (_, _) =>
        {
            timer.Stop();
            timer.Dispose();
            _pending.Remove(rule.Id);
            FireDelayed(rule, signal, competingRuleCount);
        };
        _pending[rule.Id] = timer;
        timer.Start();
        Log.Info($"Rule '{rule.Id}' scheduled {rule.DelaySeconds}s after {signal.Name}.");
    }

    private void FireDelayed(NotificationRule rule, Signal signal, int competingRuleCount)
    {
        var context = _context.Capture();
        // ignoreDelay keeps this from scheduling the rule all over again; cooldown, the daily
        // limit and suppression are re-read at this moment, not at arrival.
        if (TryFire(rule, context, signal, competingRuleCount, ignoreDelay: true, reportBlocks: false) == FireResult.Fired)
            return;

        Log.Info($"Rule '{rule.Id}' dropped when its delay elapsed - no longer applies.");
        Blocked?.Invoke(new NotificationBlocked(rule.Id, signal.Name, "delay_expired", context));
    }

    /// <summary>Drops notifications still waiting out their delay.</summary>
    public void CancelPending()
    {
        // Stopped timers never tick, so their rules are dropped without any Blocked event.
        foreach (var timer in _pending.Values)
        {
            timer.Stop();
            timer.Dispose();
        }
        _pending.Clear();
    }

    /// <summary>
    /// Each call captures a fresh snapshot; nothing is cached between calls.
    /// </summary>
    public ContextSnapshot CaptureContext() => _context.Capture();

    public void ResetState() => _state.Reset();

    /// <summary>Keys the enabled rules point at but the loaded copy does not carry.</summary>
    public IReadOnlyList<string> FindMissingCopy(string language) =>
        _rules.Where(rule => rule.Enabled)
            .SelectMany(rule => new[] { rule.Title, rule.Body })
            .Distinct(StringComparer.Ordinal)
            .Where(key => _localizer.Find(key, language) is null)
            .ToList();
}

/// <summary>A rule produced a notification.</summary>
internal sealed record NotificationFired(
    string RuleId,
    string FiringId,
    string Signal,
    bool WasDelayed,
    int DelaySeconds,
    int SentToday,
    int Priority,
    int CompetingRuleCount,
    ContextSnapshot Context);

/// <summary>A rule did not produce a notification, and why.</summary>
internal sealed record NotificationBlocked(string RuleId, string Signal, string Reason, ContextSnapshot Context);
