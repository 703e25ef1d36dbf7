/*
 * Returns the localized "RESULT.KILLS" unit text, or null when no LocalizationManager instance
 * exists.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New KillsScoreUnits", menuName = "TrainingDefinitionSO/ScoreUnits/Kills")]
public class KillsScoreUnits : ScoreUnits
{
    public override string GetUnit()
    {
        return LocalizationManager.instance?.GetLocalizedValue("RESULT.KILLS");
    }
}
