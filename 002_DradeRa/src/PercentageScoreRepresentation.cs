/*
 * Formats a score as a percentage by suffixing "%", e.g. 85 becomes "85%"; the value is not
 * scaled.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New PercentageScoreRepresentation", menuName = "TrainingDefinitionSO/ScoreRepresentation/Percentage")]
public class PercentageScoreRepresentation : ScoreRepresentation
{
    public override string RepresentScore(int score)
    {
        return $"{score}%";
    }
}
