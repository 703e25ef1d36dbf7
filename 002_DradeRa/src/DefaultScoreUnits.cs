/*
 * Supplies an empty unit string for scores that have no unit label.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New DefaultScoreUnits", menuName = "TrainingDefinitionSO/ScoreUnits/Default")]
public class DefaultScoreUnits : ScoreUnits
{
    public override string GetUnit()
    {
        return ""; // Sin unidad específica
    }
}
