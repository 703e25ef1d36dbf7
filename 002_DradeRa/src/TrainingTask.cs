using System;

/// <summary>
/// Enum that represents all Training Task of the game.
/// It is used to separate Warmup, Analytic and SSP
/// and create the best path for the user to improve.
/// </summary>
[Serializable]
public enum TrainingTask
{
    /// <summary>
    /// _MAX is 4 and is used as the count of tasks.
    /// </summary>
    Warmup,
    Analytic,
    SSP,
    Test,
    _MAX
}
