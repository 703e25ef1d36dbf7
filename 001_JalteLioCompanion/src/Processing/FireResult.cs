/*
 * Possible results of an attempt to fire a notification rule.
 */
namespace JalteLio.Companion.Processing;

internal enum FireResult {
    Fired,
    Scheduled,
    TryNext,
    StopSignal
}
