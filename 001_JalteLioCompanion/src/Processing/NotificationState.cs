using System.Text.Json;
using Microsoft.Win32;

namespace JalteLio.Companion.Processing;

/// <summary>
/// The runtime memory of the notification system: when each rule last fired, and how many
/// notifications have been sent. Persisted to state.json so a restart doesn't reset the
/// cooldowns - which would have players double-notified every time they restart the companion.
///
/// Deliberately tiny and never derived from the rule catalog: this file holds *history*, not
/// configuration, and editing the catalog must never be able to erase it.
/// </summary>
internal sealed class NotificationState
{
    private static readonly JsonStore<StateFile> _store = new("state.json", "notification state");

    public static string StatePath => _store.FilePath;
    public static NotificationState Load()
    {
        // A missing file and a corrupt one both give a null Value; only a failed read is worth a
        // warning.
        var stored = _store.Read();
        var file = stored.Value;
        if (file is null)
        {
            if (stored.Outcome == ReadOutcome.Failed)
                Log.Warn("Starting with empty notification state - cooldowns and send counts are lost.");
            return new NotificationState();
        }

        Log.Info($"Notification state loaded for {file.Rules.Count} rules, {file.SentToday} sent today.");
        // Day is not checked here; the first SentToday read or write rolls it over.
        return new NotificationState { _file = file };
    }

    /// <summary>How many toast-type notifications have fired today. Rolls over at local midnight.</summary>
    public int SentToday
    {
        get
        {
            RollDay();
            return _file.SentToday;
        }
    }

    /// <summary>
    /// True when this rule has already fired its maximum number of times - it will never
    /// fire again until Reset() is called. A maxSends of 0 means no limit.
    /// </summary>
    public bool HasHitSendLimit(string ruleId, int maxSends)
    {
        // Zero or a negative limit means no lifetime cap.
        if (maxSends <= 0)
            return false;
        // A rule that never fired has no entry and therefore is never at its limit.
        return _file.Rules.TryGetValue(ruleId, out var state) && state.SendCount >= maxSends;
    }

    public bool HasHitDailyLimit(int maxPerDay)
    {
        // Zero or a negative daily limit turns the daily cap off entirely.
        if (maxPerDay <= 0)
            return false;
        // Rolled first, so a count from yesterday never blocks today's sends.
        RollDay();
        return _file.SentToday >= maxPerDay;
    }

    /// <summary>
    /// True when this rule has fired recently enough that it should be skipped. A cooldown of
    /// 0 minutes means "eligible immediately, every time" - which is exactly right for the
    /// queue rule, and why it ships with ignoresDailyLimit so it doesn't burn
    /// the daily guardrail.
    /// </summary>
    public bool IsCoolingDown(string ruleId, int cooldownMinutes, out TimeSpan remaining)
    {
        remaining = TimeSpan.Zero;
        if (cooldownMinutes <= 0)
            return false;
        // A rule that has never fired is never cooling down.
        if (!_file.Rules.TryGetValue(ruleId, out var state) || state.LastSentUtc is null)
            return false;

        // Measured in UTC so clock changes such as daylight saving don't stretch or shorten a
        // cooldown.
        var elapsed = DateTime.UtcNow - state.LastSentUtc.Value;
        var cooldown = TimeSpan.FromMinutes(cooldownMinutes);
        // Eligible exactly at the boundary: a 60-minute cooldown clears 60 minutes after the last
        // send.
        if (elapsed >= cooldown)
            return false;

        remaining = cooldown - elapsed;
        return true;
    }

    /// <summary>
    /// Records that a notification just fired. Always stamps the rule's own history and
    /// send count. Only bumps SentToday when countsTowardDailyLimit is true - which is why
    /// queue/post-game rules (ignoresDailyLimit: true) never eat into the daily allowance.
    /// </summary>
    public void RecordSent(string ruleId, bool countsTowardDailyLimit)
    {
        if (!_file.Rules.TryGetValue(ruleId, out var state))
        {
            state = new RuleState();
            _file.Rules[ruleId] = state;
        }

        state.LastSentUtc = DateTime.UtcNow;
        // The lifetime count always grows, even for rules outside the daily limit, so maxSends
        // still applies to them.
        state.SendCount++;
        if (countsTowardDailyLimit)
        {
            RollDay();
            _file.SentToday++;
        }

        // Saved on every send so a crash right after a notification can't lose its cooldown.
        Save();
    }

    /// <summary>
    /// Clears all cooldowns, send counts, and the daily counter.
    /// </summary>
    public void Reset()
    {
        // A fresh file also clears Day, so the next read rolls it to today.
        _file = new StateFile();
        Save();
        Log.Info("Notification state reset.");
    }

    /// <summary>
    /// Resets SentToday to zero when the local calendar day has changed since the counter
    /// was last touched. Called before any read or write of SentToday so the count is always
    /// correct, even if the companion has been running across midnight.
    /// </summary>
    private void RollDay()
    {
        // Local date, so the daily count resets at the player's midnight, not UTC's.
        var today = DateTime.Now.ToString("yyyy-MM-dd");   // local date, like the rest of the companion
        if (_file.Day == today)
            return;

        _file.Day = today;
        _file.SentToday = 0;
    }

    private void Save() => _store.Write(_file);

    // ---- state file shape ------------------

    private StateFile _file = new();

    internal sealed class StateFile
    {
        /// <summary>
        /// Stored as "yyyy-MM-dd"; any other value, null included, counts as a different day and
        /// resets SentToday.
        /// </summary>
        public string Day { get; set; }
        public int SentToday { get; set; }
        public Dictionary<string, RuleState> Rules { get; set; } = new(StringComparer.Ordinal);
    }

    internal sealed class RuleState
    {
        public DateTime? LastSentUtc { get; set; }
        public int SendCount { get; set; }
    }
}
