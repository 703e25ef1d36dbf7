/// <summary>
/// Reports Flash's blink distance as travel distance, or zero when the casteable data isn't Flash
/// data.
/// </summary>
public class FlashAbilityRangeHandler : AbilityRangeHandler {
    private SummonerSpellFlashDataSO Data => CasteableData as SummonerSpellFlashDataSO;

    protected override float GetTravelDistance() {
        if (Data == null) {
            return 0f;
        }

        return Data.BlinkDistance;
    }
}
