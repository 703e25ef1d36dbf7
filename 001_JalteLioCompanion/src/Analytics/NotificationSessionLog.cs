namespace JalteLio.Companion.Analytics;

using System;
using System.Collections.Generic;

/// <summary>
/// What this process knows about the notifications it has shown. A dismiss only arrives carrying the
/// firing id, so "ignored for ages" and "dismissed on the spot" are only separable because this log
/// remembers when each one appeared.
/// </summary>
/// <remarks>
/// Session-scoped by design. A panel from an hour ago dismissed now says nothing useful about
/// pacing, and the engine's own cooldowns already answer the longer question.
/// </remarks>
internal sealed class NotificationSessionLog {
    private readonly object _lock = new();
    /// <summary>
    /// Entries are never removed and last for the process; a repeated firing id overwrites the
    /// earlier one.
    /// </summary>
    private readonly Dictionary<string, Entry> _shown = new(StringComparer.Ordinal);

    public int ShownCount { get; private set; }

    public double? SecondsSinceLast() {
        lock (_lock) {
            // Null until the first panel of this process has been shown.
            return _lastShownUtc is { } last ? (DateTime.UtcNow - last).TotalSeconds : null;
        }
    }

    public void RecordShown(string firingId, string ruleId) {
        lock (_lock) {
            // A duplicate firing id restarts its clock and keeps counting towards ShownCount.
            _shown[firingId] = new Entry(ruleId, DateTime.UtcNow);
            _lastShownUtc = DateTime.UtcNow;
            ShownCount++;
        }
    }

    /// <summary>The rule and how long its panel was on screen, for events that only carry the firing id.</summary>
    public (string ruleId, double secondsShown)? Resolve(string firingId) {
        lock (_lock) {
            if (!_shown.TryGetValue(firingId, out Entry entry)) {
                return null;
            }
            // Measured at resolve time: shown at 10:00:00 and dismissed at 10:00:45 gives 45.
            return (entry.RuleId, (DateTime.UtcNow - entry.ShownUtc).TotalSeconds);
        }
    }

    private DateTime? _lastShownUtc;

    private readonly record struct Entry(string RuleId, DateTime ShownUtc);
}
