/*
 * Builds one row per statistic under the layout parent. Each row is cloned from the template, and
 * its ItemResultStatistic gets the name, the result and an icon from the sprite list. The three
 * overloads differ only in the enum type of iconId, whose integer value is used as the sprite
 * index. So enum values must line up with the order of the sprite list. Existing rows are not
 * removed, so each call appends, and an empty list adds nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultStatisticsDisplayer : MonoBehaviour
{
    [SerializeField]
    private Transform _layoutParent;

    [SerializeField]
    private SpriteListSO _resultsSprites;

    public GameObject statisticsElementTemplate;

    public void DisplayStatistics(List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList)
    {
        int length = statisticsList.Count;

        for (int i = 0; i < length; i++)
        {
            GameObject statisticElement = Instantiate(statisticsElementTemplate, _layoutParent);
            // The template must carry an ItemResultStatistic, since the result is used directly.
            ItemResultStatistic scoreImportance = statisticElement.GetComponent<ItemResultStatistic>();
            scoreImportance.SetStatData(statisticsList[i].statName, statisticsList[i].result,
                _resultsSprites.GetSprite((int)statisticsList[i].iconId));
        }
    }
    
    public void DisplayStatistics(List<ResultStatisticData<SpriteListSO.ChampionStatsEnum>> statisticsList)
    {
        int length = statisticsList.Count;

        for (int i = 0; i < length; i++)
        {
            GameObject statisticElement = Instantiate(statisticsElementTemplate, _layoutParent);
            ItemResultStatistic scoreImportance = statisticElement.GetComponent<ItemResultStatistic>();
            scoreImportance.SetStatData(statisticsList[i].statName, statisticsList[i].result,
                _resultsSprites.GetSprite((int)statisticsList[i].iconId));
        }
    }
    
    public void DisplayStatistics(List<ResultStatisticData<TrainingSkillV2>> statisticsList)
    {
        int length = statisticsList.Count;

        for (int i = 0; i < length; i++)
        {
            GameObject statisticElement = Instantiate(statisticsElementTemplate, _layoutParent);
            ItemResultStatistic scoreImportance = statisticElement.GetComponent<ItemResultStatistic>();
            // Here iconId is a TrainingSkillV2, and its integer value is the sprite index.
            scoreImportance.SetStatData(statisticsList[i].statName, statisticsList[i].result,
                _resultsSprites.GetSprite((int)statisticsList[i].iconId));
        }
    }
}
