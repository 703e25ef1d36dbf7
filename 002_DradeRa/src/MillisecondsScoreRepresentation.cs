/*
 * Formats a score as milliseconds by suffixing "ms", e.g. 250 becomes "250ms".
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New MillisecondsScoreRepresentation", menuName = "TrainingDefinitionSO/ScoreRepresentation/Milliseconds")]
public class MillisecondsScoreRepresentation : ScoreRepresentation
{
    public override string RepresentScore(int score)
    {
        return $"{score}ms";
    }
}
