namespace JalteLio.Companion.Signals;

/// <summary>Signal names shared between sources and notification rules. Single source of truth.</summary>
internal static class SignalNames {
    /// <summary>
    /// Rules match on these exact strings, so renaming one leaves rules that use it with no signal
    /// to match.
    /// </summary>
    public const string CLOCK_TICK = "clock.tick";
    public const string CLOCK_DAY_CHANGED = "clock.day.changed";
    public const string LEAGUE_CLIENT_OPENED = "league.client.opened";
    public const string LEAGUE_CLIENT_CLOSED = "league.client.closed";
    public const string LEAGUE_GAME_STARTED = "league.game.started";
    public const string LEAGUE_GAME_ENDED = "league.game.ended";

    /// <remarks>Stands in for a real signal while notification rules are still being designed.</remarks>
    public const string MANUAL_TEST = "manual.test";
}
