/// <summary>
/// Four stat operation kinds; Flat is 0, the default when unset.
/// </summary>
public enum StatOperation
{
    Flat,
    AdditivePercent,
    MultiplicativePercent,
    ReducePercent,
}
