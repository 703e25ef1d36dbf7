/*
 * A result that calculates its score and reports an XP value and its statistics lists.
 */
using UnityEngine;

public interface IResult
{
    void CalculateScore();
    int GetXpValue();
    StatisticsLists GetStatisticsList();
}
