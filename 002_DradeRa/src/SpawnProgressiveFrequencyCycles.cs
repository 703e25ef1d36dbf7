/// <summary>
/// Spawn interval as the reciprocal of a FloatProgression value, so a value of 2 gives 0.5 s.
/// </summary>
public class SpawnProgressiveFrequencyCycles : ISpawnFrequency
{
    FloatProgression _value;

    public SpawnProgressiveFrequencyCycles(FloatProgression value)
    {
        _value = value;
    }

    public float GetSeconds()
    {
        return 1 / _value.GetValue();
    }
}
