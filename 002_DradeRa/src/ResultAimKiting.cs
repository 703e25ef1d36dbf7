/*
 * Holds an aim-kiting run's results, aim hits and misses plus attack statistics, on top of the
 * shared base data, with matching save and load through a dictionary.
 */
using System.Collections.Generic;

public class ResultAimKiting:ResultMobaData
{
    public ResultsAim resultsAim = new ResultsAim();
    
    public override void InitializeValues()
    {
        resultsAim.abilityHits = 0;
        resultsAim.abilityMisses = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        // Deserialize reads the parts in the same order: base data, aim results, then attacks.
        base.Serialize(fs);
        resultsAim.Serialize(fs);
        ResultsAttacks.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsAim.Deserialize(fs);
        ResultsAttacks.Deserialize(fs);
    }
    
    public override void CalculateScore()
    {
        var aimKitingScore = 0;
        // Survival runs score their training time and other runs get 0; the error is logged on
        // every call either way.
        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : aimKitingScore;
        UnityEngine.Debug.LogError("This training doesn't have a score");
    }

    public ResultsAttacks ResultsAttacks = new();
    
public override StatisticsLists GetStatisticsList()
{
    var generalStatistics = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
    var spiderChartStatistics = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
    // Only the aim results are turned into statistics; ResultsAttacks is not part of these lists.
    resultsAim.ToStatistics(ref generalStatistics, ref spiderChartStatistics);
    var statisticsLists = new StatisticsLists(generalStatistics, spiderChartStatistics);
    return statisticsLists;
}}
