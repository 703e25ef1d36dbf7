/*
 * Appends the localized "RESULT.GOLD" text to the score, e.g. 150 gives "150 " plus that text;
 * with no LocalizationManager instance only "150 " remains.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New GoldScoreRepresentation", menuName = "TrainingDefinitionSO/ScoreRepresentation/Gold")]
public class GoldScoreRepresentation : ScoreRepresentation
{
    public override string RepresentScore(int score)
    {
        string localized = LocalizationManager.instance?.GetLocalizedValue("RESULT.GOLD");
        return $"{score} {localized}";
    }
}
