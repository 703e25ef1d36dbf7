/*
 * Key names for the parameter dictionaries that the companion's analytics reporter records, each
 * value starting with "companion".
 */
namespace JalteLio.Companion.Analytics;

/// <summary>Parameter names shared by every companion event. Same vocabulary as the engine's.</summary>
internal static class EventParams {
    public const string RULE_ID = "companionRuleId";
    /// <summary>
    /// Lets dismiss and click events be joined back to their shown event through the session log's
    /// firing-id lookup.
    /// </summary>
    public const string FIRING_ID = "companionFiringId";
    public const string SIGNAL = "companionSignal";
    public const string REASON = "companionReason";
    public const string ACTION = "companionAction";
    public const string SOURCE = "companionSource";
    public const string LANGUAGE = "companionLanguage";
    public const string LEAGUE_STATE = "companionLeagueState";
    public const string APP_OPENED_TODAY = "companionAppOpenedToday";
    public const string WAS_DELAYED = "companionWasDelayed";
    public const string DELAY_SECONDS = "companionDelaySeconds";
    public const string SENT_TODAY = "companionSentToday";
    public const string SHOWN_THIS_SESSION = "companionShownThisSession";
    /// <summary>
    /// Null until a panel has been shown this session; on the shown event it is read before
    /// recording, so it measures the gap to the previous panel.
    /// </summary>
    public const string SECONDS_SINCE_LAST = "companionSecondsSinceLastNotification";
    /// <summary>
    /// Null when the firing id is absent from this process's session log.
    /// </summary>
    public const string SECONDS_SINCE_SHOWN = "companionSecondsSinceShown";
    public const string PRIORITY = "companionPriority";
    public const string COMPETING_RULES = "companionCompetingRuleCount";
    public const string WAS_ALREADY_RUNNING = "companionWasAlreadyRunning";
    public const string SETTING = "companionSetting";
    /// <summary>
    /// Sent as the string "true" or "false", never as a boolean.
    /// </summary>
    public const string VALUE = "companionValue";

    public const string VERSION = "companionVersion";
    public const string AUTOSTART_ENABLED = "companionAutostartEnabled";
    public const string LEAGUE_DETECTION_ENABLED = "companionLeagueDetectionEnabled";
    public const string RULES_LOADED = "companionRulesLoaded";
    public const string RULE_SOURCES = "companionRuleSources";
    /// <summary>
    /// Whole minutes, truncated: a 90-second session reports 1.
    /// </summary>
    public const string UPTIME_MINUTES = "companionUptimeMinutes";
    public const string MISSING_COUNT = "companionMissingCount";
    public const string TOTAL_KEYS = "companionTotalKeys";
    public const string THROTTLE_ATTEMPT = "companionThrottleAttempt";
    public const string RETRY_SECONDS = "companionRetrySeconds";
}
