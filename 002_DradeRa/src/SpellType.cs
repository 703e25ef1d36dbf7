/*
 * Summoner spells as bit flags; Flash | Smite equals 1 + 4 = 5.
 */
using System;

[Flags]
public enum SpellType
{
    None = 0,
    Flash = 1 << 0,
    Ghost = 1 << 1,
    Smite = 1 << 2,
}
