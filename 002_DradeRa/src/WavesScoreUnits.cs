using UnityEngine;

/// <summary>
/// Returns the localized "RESULT.WAVES" unit text, or null when no LocalizationManager instance
/// exists.
/// </summary>
[CreateAssetMenu(fileName = "New WavesScoreUnits", menuName = "TrainingDefinitionSO/ScoreUnits/Waves")]
public class WavesScoreUnits : ScoreUnits
{
    public override string GetUnit()
    {
        return LocalizationManager.instance?.GetLocalizedValue("RESULT.WAVES");
    }
}
