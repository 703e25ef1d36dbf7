/// <summary>
/// Spawn interval in seconds, taken straight from a FloatProgression on every GetSeconds call.
/// </summary>
public class SpawnProgressiveFrequencySeconds : ISpawnFrequency
{
    FloatProgression _value;

    public SpawnProgressiveFrequencySeconds(FloatProgression value)
    {
        _value = value;
    }

    public float GetSeconds()
    {
        return _value.GetValue();
    }
}
