/*
 * Returns the fixed unit string "%" for percentage scores.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New PercentageScoreUnits", menuName = "TrainingDefinitionSO/ScoreUnits/Percentage")]
public class PercentageScoreUnits : ScoreUnits
{
    public override string GetUnit()
    {
        return "%";
    }
}
