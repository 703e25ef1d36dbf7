/// <summary>
/// Turns a spawn rate into an interval: 4 targets per second gives 0.25 s.
/// </summary>
public class SpawnFrequencyTargetsPerSecond : ISpawnFrequency
{
    float _value;

    public SpawnFrequencyTargetsPerSecond(float targets)
    {
        _value = targets;
    }

    public float GetSeconds()
    {
        return 1 / _value;
    }
}
