/*
 * Progressive speed strategy: each call reads the current minimum and maximum from two
 * IntLogaritmic values and returns an integer between them, with both ends possible.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class AimMicrogameSpawnerProgressive : ISkillShooterSpawnerType
{
    private IntLogaritmic _targetSpeedMin;
    private IntLogaritmic _targetSpeedMax;

    public AimMicrogameSpawnerProgressive(IntLogaritmic targetSpeedMin
        , IntLogaritmic targetSpeedMax)
    {
        _targetSpeedMin = targetSpeedMin;
        _targetSpeedMax = targetSpeedMax;
    }

    int ISkillShooterSpawnerType.GetDummySpeed()
    {
        // The int overload of Random.Range excludes its upper bound, so adding 1 makes the maximum
        // reachable. With 3 and 5, results are 3, 4 or 5.
        return Random.Range(_targetSpeedMin.GetValue(), _targetSpeedMax.GetValue() + 1);
    }
}
