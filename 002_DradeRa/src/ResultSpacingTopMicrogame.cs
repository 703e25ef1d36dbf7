/*
 * Collects the results of the Spacing Top microgame from dodge, gold and attack sub-results plus a
 * dummyMistake count. It writes and reads them through a string-keyed dictionary, scores the run
 * and builds the result rows.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

public class ResultSpacingTopMicrogame : ResultMobaData
{
    public ResultsDodge resultDodge = new ResultsDodge();
    public ResultsGold resultsGold = new ResultsGold();
    public ResultsAttacks ResultsAttacks = new ResultsAttacks();
    public int dummyMistake;

    public override void InitializeValues()
    {
        dummyMistake = 0;
        resultsGold.TotalGold = 0;
        resultsGold.GoldLost = 0;
        resultDodge.abilitiesReceived = 0;
        resultDodge.abilitiesDodged = 0;
    }

    public override void Serialize([NotNull] Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        // Each sub-result writes its own keys into the same flat dictionary as dummyMistake.
        resultDodge.Serialize(fs);
        resultsGold.Serialize(fs);
        ResultsAttacks.Serialize(fs);
        fs.Add("dummyMistake", dummyMistake);
    }
    
    public override void Deserialize([NotNull] Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultDodge.Deserialize(fs);
        resultsGold.Deserialize(fs);
        ResultsAttacks.Deserialize(fs);
        dummyMistake = FSConverter.ToInt("dummyMistake", fs, 0, true);
    }

    public override void CalculateScore()
    {
        // Gold earned as a percent of the gold obtainable over the training time: 450 gold at 10
        // per second over 60 seconds gives 75. Negative gold scores 0.
        float scoreGoldRaw = (resultsGold.TotalGold < 0) ? 0 : ((float)resultsGold.TotalGold / (resultsGold.goldPerSecond * trainingTime)) * 100;
        // Survival uses TotalGold directly, without the negative clamp.
        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? resultsGold.TotalGold : (int)scoreGoldRaw; 
    }
    
    public override StatisticsLists GetStatisticsList()
    {
        var listStats = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var listSpiderStats = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> resultStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>();
        
        // Row order: dodge rows first, then mistakes, auto attacks and the gold rows.
        resultDodge.ToStatistics(ref listStats, ref listSpiderStats);
        
        resultStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
        {
            statName = "COMMON.MISTAKES",
            result = dummyMistake.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Failure
        };
        listStats.Add(resultStatistic);
        
        resultStatistic = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
        {
            statName = "RESULT.AUTOATTACK",
            result = ResultsAttacks.attackStatisticsCounter.TotalAttacks.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Attack
        };
        listStats.Add(resultStatistic);
        
        resultsGold.ToStatistics(ref listStats, ref listSpiderStats);
        
        return new StatisticsLists(listStats,listSpiderStats);
    }
}
