/// <summary>
/// Returns a spawn interval expressed in seconds.
/// </summary>
public interface ISpawnFrequency
{
    float GetSeconds();
}
