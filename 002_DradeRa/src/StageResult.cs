/// <summary>
/// Four stage outcomes; Hit is 0, the value of an unset field.
/// </summary>
public enum StageResult
{
    Hit,
    Missed,
    Completed,
    Interrupted,
}
