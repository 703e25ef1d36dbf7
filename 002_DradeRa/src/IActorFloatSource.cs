/// <summary>
/// Yields a float from an animator command context, which is passed read-only through in.
/// </summary>
public interface IActorFloatSource
{
    float Evaluate(in AnimatorCommandContext context);
}
