/// <summary>
/// Reads a per-second rate from a FloatLogaritmic and returns its reciprocal as the spawn interval.
/// </summary>
public class SpawnLogaritmicTargetsPerSeconds : ISpawnFrequency
{
    FloatLogaritmic _value;

    public SpawnLogaritmicTargetsPerSeconds(FloatLogaritmic value)
    {
        _value = value;
    }

    public float GetSeconds()
    {
        return 1/_value.GetValue();
    }
}
