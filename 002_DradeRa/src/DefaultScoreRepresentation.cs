/*
 * Formats a score as its bare number with no unit, e.g. 42 becomes "42".
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New DefaultScoreRepresentation", menuName = "TrainingDefinitionSO/ScoreRepresentation/Default")]
public class DefaultScoreRepresentation : ScoreRepresentation
{
    public override string RepresentScore(int score)
    {
        return $"{score}";
    }
}
