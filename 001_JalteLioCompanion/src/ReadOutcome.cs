namespace JalteLio.Companion;

internal enum ReadOutcome {
    Loaded,

    /// <remarks>
    /// The file does not exist. The right answer here is "fresh install or new profile" — the
    /// companion must not conclude the player has never trained.
    /// </remarks>
    Missing,

    /// <summary>
    /// Kept apart from Missing, which is reserved for a file that does not exist.
    /// </summary>
    Failed
}
