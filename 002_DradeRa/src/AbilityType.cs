using System;

/// <summary>
/// Enumerado en función de los abilities que hay, como Q, W, E y R, como bitflags
/// </summary>
[Flags]
public enum AbilityType
{
    /// <summary>
    /// None is 0, so flags combine into masks, for example AbilityQ | AbilityR = 9.
    /// </summary>
    None,
    AbilityQ = 1 << 0,
    AbilityW = 1 << 1,
    AbilityE = 1 << 2,
    AbilityR = 1 << 3,
}
