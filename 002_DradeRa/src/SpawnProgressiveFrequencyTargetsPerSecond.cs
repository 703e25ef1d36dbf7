/// <summary>
/// Builds its own FloatProgression from the given one's fields, so it does not share that instance,
/// and returns the reciprocal of its rate as the interval.
/// </summary>
public class SpawnProgressiveFrequencyTargetsPerSecond : ISpawnFrequency
{
    FloatProgression _value;

    public SpawnProgressiveFrequencyTargetsPerSecond(FloatProgression targets)
    {
        _value = new FloatProgression(targets.initialValue, targets.progressionValue, targets.progressionCycle);
    }

    public float GetSeconds()
    {
        return 1 / _value.GetValue();
    }
}
