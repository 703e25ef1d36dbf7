using JalteLio.Companion.Context;
using JalteLio.Companion.Notifications;

namespace JalteLio.Companion.Processing;

/// <summary>
/// The companion-side veto over dispatch - the last gate between "the rules say fire" and
/// the notification actually being delivered.
///
/// Conditions whose answer already lives in the snapshot are deliberately NOT re-checked here:
/// `time.hour`, `app.running` and the rest are ordinary rule conditions, which keeps this class
/// to the two gates that have no condition form - the tray pause and the in-game setting.
/// </summary>
internal sealed class SuppressionPolicy
{
    private const string ReasonPaused = "suppressed_paused";
    private const string ReasonInGame = "suppressed_in_game";

    private readonly CompanionConfig _config;

    public SuppressionPolicy(CompanionConfig config) => _config = config;

    /// <summary>Mirrors the tray's pause toggle. Not persisted.</summary>
    public bool IsPaused { get; set; }

    /// <summary>
    /// Why this notification must not be delivered, or null when it may be.
    /// The string is a log contract: exactly "suppressed_paused" or "suppressed_in_game".
    /// </summary>
    public string GetBlockReason(ContextSnapshot context)
    {
        // Pause is checked first, so while paused the reason is always "suppressed_paused".
        if (IsPaused)
            return ReasonPaused;

        // A missing gameRunning key reads as false, so an unknown game state never suppresses.
        if (_config.SuppressNotificationsInGame && context.GetBool("league.gameRunning", false))
            return ReasonInGame;

        // Null is the only value that means deliver.
        return null;
    }

    /// <summary>Turns a contract reason into the sentence the settings window shows.</summary>
    public static string Describe(string reason) => reason switch
    {
        ReasonPaused => "paused from the tray",
        ReasonInGame => "a game is running",
        _ => reason,
    };
}
