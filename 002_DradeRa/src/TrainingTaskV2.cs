using System;

/// <summary>
/// Enum that represents all Training Task of the game.
/// It is used to separate Warmup, Analytic and SSP
/// and create the best path for the user to improve.
/// </summary>
[Serializable]
public enum TrainingTaskV2
{
    /// <summary>
    /// _MAX is 3; the values follow declaration order.
    /// </summary>
    Warmup,
    Microgame,
    MicrogamePro,
    _MAX
}
