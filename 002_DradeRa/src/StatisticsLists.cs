/*
 * Read-only pair of result statistic lists, general and spider, whose constructor replaces any
 * null argument with a new empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public struct StatisticsLists
{    
    public List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> StatisticsList { get; }
    public List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> StatisticsSpiderList { get; }

    public StatisticsLists(List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList, List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList)
    {
        // Thanks to this substitution, callers can iterate either property without a null check,
        // unless the struct is default-constructed, which leaves both null.
        statisticsList = statisticsList == null ? new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>() : statisticsList;
        statisticsSpiderList = statisticsSpiderList == null ? new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>() : statisticsSpiderList;

        StatisticsList = statisticsList;
        StatisticsSpiderList = statisticsSpiderList;
    }

}
