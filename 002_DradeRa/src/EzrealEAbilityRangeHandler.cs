/// <summary>
/// Reports the blink distance as travel distance, or zero without matching data, and no hit radius.
/// </summary>
public class EzrealEAbilityRangeHandler: AbilityRangeHandler
{
    private EzrealEDataSO Data => CasteableData as EzrealEDataSO;
    protected override float GetTravelDistance() => Data != null ? Data.BlinkDistance : 0f;
    protected override float GetHitRadius() => 0f;
}
