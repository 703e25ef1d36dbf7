/// <summary>
/// Three advance modes; AtEnd is 0, the default when unset.
/// </summary>
public enum StageAdvanceMode
{
    AtEnd,
    Deferred,
    AfterDelay,
}
