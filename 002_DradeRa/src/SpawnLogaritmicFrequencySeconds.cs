/// <summary>
/// Spawn interval in seconds, read from a FloatLogaritmic on every GetSeconds call.
/// </summary>
public class SpawnLogaritmicFrequencySeconds : ISpawnFrequency
{
    FloatLogaritmic _value;

    public SpawnLogaritmicFrequencySeconds(FloatLogaritmic value)
    {
        _value = value;
    }

    public float GetSeconds()
    {
        return _value.GetValue();
    }
}
