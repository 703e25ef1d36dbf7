/*
 * Returns the fixed unit string "ms" for millisecond scores.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New MillisecondsScoreUnits", menuName = "TrainingDefinitionSO/ScoreUnits/Milliseconds")]
public class MillisecondsScoreUnits : ScoreUnits
{
    public override string GetUnit()
    {
        return "ms"; // No necesita localización
    }
}
