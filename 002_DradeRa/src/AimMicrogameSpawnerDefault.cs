/*
 * Fixed-range speed strategy: each dummy's speed is a value from the given range, truncated by the
 * int cast, so 7.9 becomes 7.
 */
using UnityEngine;

public class AimMicrogameSpawnerDefault : ISkillShooterSpawnerType
{
    private readonly RangeValues _dummySpeedRange;

    public AimMicrogameSpawnerDefault(RangeValues dummySpeedRange)
    {
        _dummySpeedRange = dummySpeedRange;
    }

    int ISkillShooterSpawnerType.GetDummySpeed()
    {
        return (int) _dummySpeedRange.GetValueInRange();
    }
}
