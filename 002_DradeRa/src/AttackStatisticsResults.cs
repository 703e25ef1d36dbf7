/*
 * Holds an AttackStatisticsCounter, but ToList returns a new empty list on each call without
 * reading it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackStatisticsResults
{
    private AttackStatisticsCounter _counter;

    public AttackStatisticsResults(AttackStatisticsCounter counter)
    {
        _counter = counter;
    }

    public List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> ToList()
    {
        return new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
    }
}
