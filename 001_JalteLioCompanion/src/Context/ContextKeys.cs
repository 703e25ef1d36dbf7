namespace JalteLio.Companion.Context;

/// <summary>Keys of the context snapshot — the names rule conditions refer to.</summary>
internal static class ContextKeys {
    /// <summary>
    /// The part before the dot is a provider's Name, so keys group by provider.
    /// </summary>
    public const string TIME_HOUR = "time.hour";
    public const string TIME_MINUTE = "time.minute";
    public const string TIME_DAY_OF_WEEK = "time.dayOfWeek";
    public const string TIME_IS_WEEKEND = "time.isWeekend";
    public const string TIME_DATE = "time.date";

    public const string PLAYER_HAS_PLAYED = "player.hasPlayed";
    public const string PLAYER_LANGUAGE = "player.language";
    public const string PLAYER_LAST_TRAINING = "player.lastTraining";
    public const string PLAYER_LAST_TRAINING_KEY = "player.lastTrainingKey";
    public const string PLAYER_REMEMBER_ME = "player.rememberMe";

    public const string LEAGUE_CLIENT_RUNNING = "league.clientRunning";
    /// <summary>
    /// Checked before the client key when describing league state, so a running game reports as
    /// "game".
    /// </summary>
    public const string LEAGUE_GAME_RUNNING = "league.gameRunning";

    public const string APP_RUNNING = "app.running";

    /// <remarks>True from moment one — the activation signal the whole notification system is for.</remarks>
    public const string APP_OPENED_TODAY = "app.openedToday";
}
