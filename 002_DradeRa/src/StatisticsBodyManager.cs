/*
 * Raises OnStatisticsOpened on each enable and, once in Start, draws a spider graph with one point
 * for each entry in skills.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatisticsBodyManager : MonoBehaviour
{
    [Header("Statistics")]
    public SpriteListSO skillsIcons;
    public TrainingSkillV2[] skills;
    public ResultsSpider resultsSpider;

    [Header("Ranking")]
    public RankingFilterController rankingFilter;

    public static event BodyStateChangedEventClass.BodyStateChanged OnStatisticsOpened;

    private void OnEnable()
    {
        OnStatisticsOpened?.Invoke();
    }

    void Start()
    {
        // Runs only once, so later enables show the values computed the first time.
        DisplayStatistics();
    }

    void DisplayStatistics()
    {
        List<ResultSpiderStatisticData<TrainingSkillV2>> results = new();

        foreach (TrainingSkillV2 skill in skills)
        {
            // The percentage is read from PlayerDB.userData, which must be loaded before Start
            // runs.
            ResultSpiderStatisticData<TrainingSkillV2> data = new()
            {
                iconId = skill,
                percentage = PlayerDB.userData.performance.GetSkillStatisticPercentage(skill)
            };
            results.Add(data);
        }

        resultsSpider.DisplaySpiderGraph(results);
    }
}
