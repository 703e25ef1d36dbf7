/*
 * Two flag enums; TargetRelativeToTeam adds Self, so Enemy | Self is 5.
 */
using System;

[Flags]
public enum TargetRelativeToTeam
{
    None = 0,
    Enemy = 1 << 0,
    Ally = 1 << 1,
    Self = 1 << 2,
}

[Flags]
public enum TargetTeam
{
    None = 0,
    Enemy = 1 << 0,
    Ally = 1 << 1,
}
