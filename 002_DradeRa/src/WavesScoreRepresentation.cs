using UnityEngine;

/// <summary>
/// Appends the localized "RESULT.WAVES" text to the score, e.g. 12 gives "12 " plus that text; with
/// no LocalizationManager instance only "12 " remains.
/// </summary>
[CreateAssetMenu(fileName = "New WavesScoreRepresentation", menuName = "TrainingDefinitionSO/ScoreRepresentation/Waves")]
public class WavesScoreRepresentation : ScoreRepresentation
{
    public override string RepresentScore(int score)
    {
        string localized = LocalizationManager.instance?.GetLocalizedValue("RESULT.WAVES");
        return $"{score} {localized}";
    }
}
