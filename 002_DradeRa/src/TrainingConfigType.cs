/// <summary>
/// Two config types; Routine is 0, the default when unset.
/// </summary>
public enum TrainingConfigType
{
    Routine,
    Standard
}
