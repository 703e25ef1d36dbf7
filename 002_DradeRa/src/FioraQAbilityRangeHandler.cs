/// <summary>
/// Reports the max dash distance as travel distance and the stab range as hit radius, or zero for
/// both without matching data.
/// </summary>
public class FioraQAbilityRangeHandler : AbilityRangeHandler
{
    private FioraQDataSO Data => CasteableData as FioraQDataSO;
    protected override float GetTravelDistance() => Data != null ? Data.MaxDashDistance : 0f;
    protected override float GetHitRadius() => Data != null ? Data.StabRange : 0f;
}
