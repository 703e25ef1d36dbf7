/// <summary>
/// Spawn interval given directly in seconds and returned unchanged.
/// </summary>
public class SpawnFrequencySeconds : ISpawnFrequency
{
    float _value;

    public SpawnFrequencySeconds(float seconds)
    {
        _value = seconds;
    }

    public float GetSeconds()
    {
        return _value;
    }
}
