/*
 * Reason strings for a blocked notification. Each is sent as the blocked event's reason and joined
 * with the rule id as rule|reason for the daily dedupe, so one rule blocked for two different
 * reasons reports twice a day.
 */
namespace JalteLio.Companion.Processing;

internal static class BlockReasons {
    public const string CONDITION_FAILED = "condition_failed";
    public const string USER_DISABLED = "user_disabled";
    public const string MAX_SENDS = "max_sends";
    public const string COOLDOWN = "cooldown";
    public const string DAILY_LIMIT = "daily_limit";
    public const string SUPPRESSED_PAUSED = "suppressed_paused";
    public const string SUPPRESSED_IN_GAME = "suppressed_in_game";
    public const string MISSING_COPY = "missing_copy";
    public const string UNRESOLVED_TOKEN = "unresolved_token";
    public const string DELAY_EXPIRED = "delay_expired";
    public const string ALREADY_PENDING = "already_pending";
}
