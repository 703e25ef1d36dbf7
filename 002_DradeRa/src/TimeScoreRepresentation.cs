/*
 * Formats seconds as minutes and seconds, e.g. 125 becomes "02' 05''"; whole hours are dropped, so
 * 3700 gives "01' 40''".
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New TimeScoreRepresentation", menuName = "TrainingDefinitionSO/ScoreRepresentation/Time")]
public class TimeScoreRepresentation : ScoreRepresentation
{
    public override string RepresentScore(int score)
    {
        return $"{TimeSpan.FromSeconds(score).Minutes:00}' {TimeSpan.FromSeconds(score).Seconds:00}''";
    }
}
