/*
 * Score categories as single-bit flags, so sets combine with |; for example Hit | Combo is 1 + 4 =
 * 5, and None is 0.
 */
using System;

[Flags]
public enum ScoreType
{
    None             = 0,
    Hit              = 1 << 0,
    Error            = 1 << 1,
    Combo            = 1 << 2,
    Timer            = 1 << 3,
    MS               = 1 << 4,
    MinionsKilled    = 1 << 5,
    Precision        = 1 << 6,
    Lives            = 1 << 7,
    Rounds           = 1 << 8,
    Dodges           = 1 << 9,
    AbilitiesHit     = 1 << 10,
    ChampionsKilled  = 1 << 11,
    Attacks          = 1 << 12,
    Gold             = 1 << 13,
    LostHealth       = 1 << 14,
    AllyShielded     = 1 << 15,
}
