/// <summary>
/// Reports how far a cycle has progressed, as a float.
/// </summary>
public interface ICycleGenerator
{
    float GetProgression();
}
