/// <summary>
/// How a cast ended: Completed, the zero default, or Interrupted.
/// </summary>
public enum CastOutcome
{
    Completed,
    Interrupted
}
