/*
 * Holds the outcome of an aim warm-up run: ability hits and misses, click hits and failures, best
 * combo, and minigame dodges out of total obstacles. It round-trips through a string-keyed
 * dictionary, turns three hit rates into a weighted score, and builds the rows and spider-chart
 * points shown on the results screen.
 */
using System.Collections.Generic;

public class ResultAimMapWarmUpData : ResultData
{
    /// <summary>
    /// The three weights sum to 100; each pairs with the exponent below it in
    /// ScoreHelper.CurvedPoints.
    /// </summary>
    private const float CLICKS_WEIGHT = 10;
    private const float CLICKS_CURVE_EXPONENT = 1.2f;
    private const float ABILITIES_WEIGHT = 50;
    private const float ABILITIES_CURVE_EXPONENT = 1.8f;
    private const float MINIGAME_WEIGHT = 40;
    private const float MINIGAME_CURVE_EXPONENT = 1.8f;

    public ResultsAim resultsAim = new ResultsAim();
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsWarmupClicks resultsWarmupClicks = new ResultsWarmupClicks();
    public int minigameDodges;
    public int totalMinigameObstacles;

    /// <summary>
    /// Resets every counter to zero; the manager calls it when setting up a run.
    /// </summary>
    public override void InitializeValues()
    {
        resultsAim.abilityHits = 0;
        resultsAim.abilityMisses = 0;
        resultsGeneral.maxCombo = 0;
        resultsWarmupClicks.clickHits = 0;
        resultsWarmupClicks.clickFailures = 0;
        minigameDodges = 0;
        totalMinigameObstacles = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsAim.Serialize(fs);
        resultsGeneral.Serialize(fs);
        resultsWarmupClicks.Serialize(fs);
        // Dictionary.Add throws on an existing key, so these keys must not clash with those the
        // base and the three groups write; Deserialize reads the same two names.
        fs.Add("minigameTotalObstacles", totalMinigameObstacles);
        fs.Add("minigameDodges", minigameDodges);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsAim.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
        resultsWarmupClicks.Deserialize(fs);
        totalMinigameObstacles = FSConverter.ToInt("minigameTotalObstacles", fs);
        minigameDodges = FSConverter.ToInt("minigameDodges", fs);
    }

    public override void CalculateScore()
    {
        // Each rate is hits over attempts; the minigame's attempts are the stored obstacle total.
        float clicksRate = ScoreHelper.Rate(resultsWarmupClicks.clickHits,
            resultsWarmupClicks.clickHits + resultsWarmupClicks.clickFailures);

        float abilitiesRate = ScoreHelper.Rate(resultsAim.abilityHits,
            resultsAim.abilityHits + resultsAim.abilityMisses);

        float minigameRate = ScoreHelper.Rate(minigameDodges, totalMinigameObstacles);

        float resultScore = ScoreHelper.CurvedPoints(clicksRate, CLICKS_WEIGHT, CLICKS_CURVE_EXPONENT) +
                            ScoreHelper.CurvedPoints(abilitiesRate, ABILITIES_WEIGHT, ABILITIES_CURVE_EXPONENT) +
                            ScoreHelper.CurvedPoints(minigameRate, MINIGAME_WEIGHT, MINIGAME_CURVE_EXPONENT);

        // Survival runs score by time survived and ignore the weighted result.
        score = trainingTitle.trainingKey.IsSurvival() ? trainingTime :
        ScoreHelper.ToScore(resultScore);
    }

    public override StatisticsLists GetStatisticsList()
    {
        var listStats = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var stats = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>();
        var listSpiderStats = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var spiderStats = new ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>();
        resultsAim.ToStatistics(ref listStats, ref listSpiderStats);
        resultsGeneral.ToStatistics(ref listStats, ref listSpiderStats);
        resultsWarmupClicks.ToStatistics(ref listStats, ref listSpiderStats);

        // The minigame row is appended after the three shared groups' entries, and its chart point
        // reuses the same Dodge icon.
        stats = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.MINIGAME_DODGES", result = minigameDodges.CombineStats(totalMinigameObstacles), iconId = SpriteListSO.ResultsSpritesEnum.Dodge
        };
        listStats.Add(stats);
        spiderStats = new ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            percentage = minigameDodges.GetPercentage(totalMinigameObstacles), iconId = stats.iconId
        };
        listSpiderStats.Add(spiderStats);

        return new StatisticsLists(listStats, listSpiderStats);
    }
}
