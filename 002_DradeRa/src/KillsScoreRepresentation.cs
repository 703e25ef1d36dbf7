/*
 * Appends the localized "RESULT.KILLS" text to the score, e.g. 7 gives "7 " plus that text; with
 * no LocalizationManager instance only "7 " remains.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New KillsScoreRepresentation", menuName = "TrainingDefinitionSO/ScoreRepresentation/Kills")]
public class KillsScoreRepresentation : ScoreRepresentation
{
    public override string RepresentScore(int score)
    {
        string localized = LocalizationManager.instance?.GetLocalizedValue("RESULT.KILLS");
        return $"{score} {localized}";
    }
}
