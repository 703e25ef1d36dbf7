/*
 * Returns the localized "RESULT.GOLD" unit text, or null when no LocalizationManager instance
 * exists.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New GoldScoreUnits", menuName = "TrainingDefinitionSO/ScoreUnits/Gold")]
public class GoldScoreUnits : ScoreUnits
{
    public override string GetUnit()
    {
        return LocalizationManager.instance?.GetLocalizedValue("RESULT.GOLD");
    }
}
