/*
 * Fills the training results screen by handing title, score, XP, statistics and ranking to
 * separate displayer components. DisplayResultsData fills the synchronous parts from one
 * ResultData. SetRanking runs on its own and asynchronously, and can wait for a save task before
 * it loads the board. When a filter controller is assigned, the ranking goes through it. Otherwise
 * it queries the all-period leaderboard for the result's training and level.
 */
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

public class TrainingResultsDisplayer : MonoBehaviour
{
    [Space(10)]
    [Header( "Title" )]
    public TextMeshProUGUI  trainingTitleText;
    public TextMeshProUGUI  trainingTypeText;
    public TextMeshProUGUI  trainingLevelText;

    [Space(10)]
    [Header( "Statistics" )]

    public ResultStatisticsDisplayer resultStatisticsDisplayer;
    public ResultsScoreDisplayer resultsScoreDisplayer;
    public ResultsXpDisplayer     resultsXpDisplayer;
    public TextMeshProUGUI        userLevelText;

    [Space(10)]
    [Header( "Ranking" )]
    public RankingDisplayer rankingDisplayer;

    [SerializeField, Tooltip("Optional: period and champion filters. Without them the ranking shows the season board of every champion.")]
    private RankingFilterController _rankingFilters;

    TrainingConfigData trainingData;

    private void Start() 
    {
        if (userLevelText)
        {
            userLevelText.text = $"{PlayerDB.userData.level}";
        }
    }

    public void DisplayResultsData(ResultData resultData)
    {
        DisplayTitle( resultData.trainingTitle, resultData.level );
        resultsScoreDisplayer.DisplayScore(resultData);
        resultsXpDisplayer.DisplayXpGained(resultData);
        resultStatisticsDisplayer.DisplayStatistics(resultData.GetStatisticsList().StatisticsList);
    }    

    private void DisplayTitle(TrainingTitle training, int level) 
    {
        if (EasingUtil.IsSurvival(training.trainingKey)) 
        {
            // Survival results show the underlying training's name, and the survival label stands
            // where the level would be.
            trainingTitleText.text = LocalizationManager.instance.GetLocalizedValue($"COMMON.TRAINING_{EasingUtil.GetTrainingKeyFromSurvival(training.trainingKey)}").ToUpper();
            trainingLevelText.text = LocalizationManager.instance.GetLocalizedValue("COMMON.SKILL_SURVIVAL").ToUpper();

        } 
        else 
        {
            trainingTitleText.text = LocalizationManager.instance.GetLocalizedValue("COMMON.TRAINING_" + training.trainingKey.ToString().ToUpper()).ToUpper();
            // Trainings without levels leave the level text empty instead of showing a number.
            trainingLevelText.text = training.HasLevels ? $"{LocalizationManager.instance.GetLocalizedValue("COMMON.ABBREVIATED_LEVEL")} {level}".ToUpper() : "";
        }

        trainingTypeText.text = EasingUtil.GetTrainingTaskName(training.trainingTaskV2).ToUpper();
    }

    /// <summary>
    /// Fills the ranking panel. Without the filters the panel shows the
    /// all-time board of the training.
    /// </summary>
    public async Task SetRanking(ResultData resultData, Task resultSaved = null)
    {
        if (PlayerDB.userData == null)
        {
            return;
        }

        // The ranking waits until the result has been saved.
        if (resultSaved != null && !resultSaved.IsCompleted)
        {
            rankingDisplayer.ShowPending(resultData.trainingTitle, resultData.trainingSource != TrainingSource.Custom);
            await resultSaved;
            // Unity's overloaded equality makes this true if the component was destroyed during
            // the await, so the method stops before touching destroyed UI.
            if (this == null)
            {
                return;
            }
        }

        if (_rankingFilters)
        {
            // When filters are present the controller drives the whole board, so the default query
            // below is skipped.
            await _rankingFilters.Show(resultData.trainingTitle, resultData.level, true, resultData.previousBest);
            return;
        }

        // Key and level are copied into locals so the page-fetch lambda captures plain values
        // rather than resultData.
        var trainingKey = resultData.trainingTitle.trainingKey;
        var level = resultData.level;
        rankingDisplayer.SetTrainingTitle(resultData.trainingTitle);
        await rankingDisplayer.ShowBoard(
            (cursor, aroundMe, limit) => LeaderBoardClient.GetAsync(
                trainingKey,
                level,
                LeaderBoardPeriod.All,
                null,
                cursor,
                limit,
                aroundMe
            ),
            true,
            resultData.previousBest
        );
    }
}
