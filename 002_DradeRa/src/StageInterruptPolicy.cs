/// <summary>
/// Two interrupt policies; Abort is 0, so unset fields mean Abort.
/// </summary>
public enum StageInterruptPolicy
{
    Abort,
    Continue
}
