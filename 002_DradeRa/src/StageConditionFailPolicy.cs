/// <summary>
/// Two failed-condition policies; Skip is 0, the default when unset.
/// </summary>
public enum StageConditionFailPolicy
{
    Skip,
    EndChain
}
