namespace JalteLio.Companion.Analytics;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalteLio.Companion.Context;
using JalteLio.Companion.Notifications;
using JalteLio.Companion.Processing;

/// <summary>
/// Translates the companion's own state changes into measured events. It knows which panel was on
/// screen and for how long — data the engine never sees, because that is what dismiss means on this
/// side alone.
/// </summary>
internal sealed class CompanionAnalyticsReporter {
    private readonly CompanionConfig _config;
    private readonly AnalyticsClient _analytics;
    private readonly NotificationSessionLog _sessionLog = new();
    /// <summary>
    /// Captured when this reporter is built, so quit uptime counts from construction rather than
    /// from process start.
    /// </summary>
    private readonly DateTime _startedUtc = DateTime.UtcNow;
    /// <summary>
    /// Keys are "ruleId|reason", for example "rule1|cooldown"; the whole set is cleared when the
    /// local day changes.
    /// </summary>
    private readonly HashSet<string> _blocksReportedToday = new(StringComparer.Ordinal);
    private readonly object _blocksLock = new();
    /// <summary>
    /// Empty until the first block, so that first call always stamps the day and clears the set.
    /// </summary>
    private string _blocksDay = string.Empty;

    public CompanionAnalyticsReporter(CompanionConfig config, AnalyticsClient analytics) {
        _config = config;
        _analytics = analytics;
    }

    /// <summary>The rule behind a panel that is still open, for events that only carry its firing id.</summary>
    public string? RuleFor(string firingId) {
        (string ruleId, double secondsShown)? resolved = _sessionLog.Resolve(firingId);
        // Null when the firing id was never recorded by this process, including panels from an
        // earlier run.
        return resolved?.ruleId;
    }

    public void ReportSessionStart(bool autostartEnabled, int rulesLoaded,
        IReadOnlyList<string> ruleSourceNames, string language) {
        // Source names are joined with commas, so an empty list sends an empty string.
        _analytics.Record(CompanionEvents.SESSION_START, new Dictionary<string, object?> {
            [EventParams.VERSION] = CompanionVersion,
            [EventParams.AUTOSTART_ENABLED] = autostartEnabled,
            [EventParams.LEAGUE_DETECTION_ENABLED] = _config.LeagueDetectionEnabled,
            [EventParams.RULES_LOADED] = rulesLoaded,
            [EventParams.RULE_SOURCES] = string.Join(",", ruleSourceNames),
            [EventParams.LANGUAGE] = language,
        });
    }

    public void ReportQuit() {
        // Blocking with a short cap: quit cannot wait on a network round trip, but losing this event
        // would make every session look shorter than it was.
        _analytics.RecordBlocking(CompanionEvents.QUIT, new Dictionary<string, object?> {
            [EventParams.UPTIME_MINUTES] = (int)(DateTime.UtcNow - _startedUtc).TotalMinutes,
            [EventParams.SHOWN_THIS_SESSION] = _sessionLog.ShownCount,
            [EventParams.SECONDS_SINCE_LAST] = _sessionLog.SecondsSinceLast(),
        }, timeout: TimeSpan.FromSeconds(2));
    }

    public void ReportNotificationFired(NotificationFired fired) {
        // Read before RecordShown, or it would measure the gap to this same panel and be near
        // zero.
        double? secondsSinceLast = _sessionLog.SecondsSinceLast();
        // Recorded before the parameters are built, so ShownCount includes this panel and the
        // first one reports 1.
        _sessionLog.RecordShown(fired.FiringId, fired.RuleId);

        Dictionary<string, object?> parameters = new() {
            [EventParams.FIRING_ID] = fired.FiringId,
            [EventParams.RULE_ID] = fired.RuleId,
            [EventParams.SIGNAL] = fired.Signal,
            [EventParams.WAS_DELAYED] = fired.WasDelayed,
            [EventParams.DELAY_SECONDS] = fired.DelaySeconds,
            [EventParams.SENT_TODAY] = fired.SentToday,
            [EventParams.SHOWN_THIS_SESSION] = _sessionLog.ShownCount,
            [EventParams.PRIORITY] = fired.Priority,
            [EventParams.COMPETING_RULES] = fired.CompetingRuleCount,
            [EventParams.SECONDS_SINCE_LAST] = secondsSinceLast,
        };
        AddContext(parameters, fired.Context);
        _analytics.Record(CompanionEvents.NOTIFICATION_SHOWN, parameters);
    }

    /// <summary>
    /// Reported once per rule per reason per day. This is the central place that does that, so the
    /// engine needs no knowledge of analytics and the companion cannot forget to dedupe.
    /// </summary>
    public void ReportNotificationBlocked(NotificationBlocked blocked) {
        // Only the first block for a rule and reason on a local day gets past this check.
        if (!IsFirstBlockToday(blocked.RuleId, blocked.Reason)) {
            return;
        }

        Dictionary<string, object?> parameters = new() {
            [EventParams.RULE_ID] = blocked.RuleId,
            [EventParams.SIGNAL] = blocked.Signal,
            [EventParams.REASON] = blocked.Reason,
        };
        AddContext(parameters, blocked.Context);
        _analytics.Record(CompanionEvents.NOTIFICATION_BLOCKED, parameters);
    }

    public void ReportNotificationDismissed(Notification notification, string reason) {
        // With no firing id, nothing can be resolved, so the dismiss is dropped rather than sent
        // without a key.
        if (string.IsNullOrEmpty(notification.FiringId)) {
            return;
        }

        (string ruleId, double secondsShown)? resolved = _sessionLog.Resolve(notification.FiringId);
        // With no log entry, the rule falls back to the notification id and seconds shown stays
        // null.
        _analytics.Record(CompanionEvents.NOTIFICATION_DISMISSED, new Dictionary<string, object?> {
            [EventParams.FIRING_ID] = notification.FiringId,
            [EventParams.RULE_ID] = resolved?.ruleId ?? notification.Id,
            [EventParams.REASON] = reason,
            [EventParams.SECONDS_SINCE_SHOWN] = resolved?.secondsShown,
        });
    }

    public void ReportNotificationClicked(string? firingId, string notificationId, string action) {
        // Same rule as dismiss: a click without a firing id is never reported.
        if (string.IsNullOrEmpty(firingId)) {
            return;
        }

        (string ruleId, double secondsShown)? resolved = _sessionLog.Resolve(firingId);
        _analytics.Record(CompanionEvents.NOTIFICATION_CLICKED, new Dictionary<string, object?> {
            [EventParams.FIRING_ID] = firingId,
            [EventParams.RULE_ID] = resolved?.ruleId ?? notificationId,
            [EventParams.ACTION] = action,
            [EventParams.SECONDS_SINCE_SHOWN] = resolved?.secondsShown,
        });
    }

    public void ReportAppOpened(string source, bool wasAlreadyRunning, string? ruleId = null) {
        _analytics.Record(CompanionEvents.APP_OPENED, new Dictionary<string, object?> {
            [EventParams.SOURCE] = source,
            [EventParams.RULE_ID] = ruleId,
            [EventParams.WAS_ALREADY_RUNNING] = wasAlreadyRunning,
        });
    }

    /// <summary>
    /// Source is always "companion" — the companion marks every write it makes, so the engine's own
    /// writes can never be double-counted as user choices made here.
    /// </summary>
    public void ReportSettingChanged(string setting, bool enabled) {
        _analytics.Record(CompanionEvents.SETTINGS_CHANGED, new Dictionary<string, object?> {
            [EventParams.SETTING] = setting,
            [EventParams.VALUE] = enabled ? "true" : "false",
            [EventParams.SOURCE] = SettingsSources.COMPANION,
        });
    }

    public void ReportLocalizationThrottled(int attempt, int retrySeconds, string language) {
        _analytics.Record(CompanionEvents.LOCALIZATION_THROTTLED, new Dictionary<string, object?> {
            [EventParams.THROTTLE_ATTEMPT] = attempt,
            [EventParams.RETRY_SECONDS] = retrySeconds,
            [EventParams.LANGUAGE] = language,
        });
    }

    public void ReportMissingCopy(int missingCount, string language, int totalKeys) {
        _analytics.Record(CompanionEvents.LOCALIZATION_MISSING_COPY, new Dictionary<string, object?> {
            [EventParams.MISSING_COUNT] = missingCount,
            [EventParams.LANGUAGE] = language,
            [EventParams.TOTAL_KEYS] = totalKeys,
        });
    }

    /// <summary>Awaitable, because the test event is the one caller that reports back to a human.</summary>
    public Task<bool> SendTestEventAsync(string source, ContextSnapshot context, string language) {
        Dictionary<string, object?> parameters = new() {
            [EventParams.SOURCE] = source,
            [EventParams.LANGUAGE] = language,
        };
        AddContext(parameters, context);
        return _analytics.RecordAsync(CompanionEvents.TEST, parameters);
    }

    private bool IsFirstBlockToday(string ruleId, string reason) {
        // Local date, so "today" follows the player's clock rather than UTC.
        string day = DateTime.Now.ToString("yyyy-MM-dd");
        lock (_blocksLock) {
            if (day != _blocksDay) {
                _blocksDay = day;
                // A block at 23:59 and the same one at 00:01 are both reported, because the set
                // resets at the day change.
                _blocksReportedToday.Clear();
            }
            // HashSet.Add returns false when the key is already present, which is what suppresses
            // repeats.
            return _blocksReportedToday.Add(ruleId + "|" + reason);
        }
    }

    private static void AddContext(Dictionary<string, object?> parameters, ContextSnapshot context) {
        parameters[EventParams.LEAGUE_STATE] = DescribeLeague(context);
        parameters[EventParams.APP_OPENED_TODAY] = context.GetBool(ContextKeys.APP_OPENED_TODAY);
    }

    /// <summary>One word, because League layers are the easiest thing to confuse yourself with.</summary>
    private static string DescribeLeague(ContextSnapshot context) {
        // Game is checked first, so when both game and client run the state is "game".
        if (context.GetBool(ContextKeys.LEAGUE_GAME_RUNNING)) {
            return "game";
        }
        return context.GetBool(ContextKeys.LEAGUE_CLIENT_RUNNING) ? "client" : "none";
    }

    private static string CompanionVersion =>
        typeof(CompanionAnalyticsReporter).Assembly.GetName().Version?.ToString() ?? "unknown";
}
