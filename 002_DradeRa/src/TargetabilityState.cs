/// <summary>
/// Two states; Targetable is 0, the default for unset fields.
/// </summary>
public enum TargetabilityState
{
    Targetable,
    Untargetable,
}
