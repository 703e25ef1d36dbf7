/*
 * Skill flags; All ORs the seven bits, so All equals 127.
 */
using System;

[Flags]
public enum TrainingSkillFlags
{
    None = 0,
    Aim     = 1 << 0,
    Dodge   = 1 << 1,
    Kiting  = 1 << 2,
    LastHit = 1 << 3,
    Smite   = 1 << 4,
    Spacing = 1 << 5,
    Peeling = 1 << 6,
    All     = Aim | Dodge | Kiting | LastHit | Smite | Spacing | Peeling
}
