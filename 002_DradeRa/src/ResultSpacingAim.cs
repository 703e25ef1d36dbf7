/*
 * Holds the spacing-and-aim results in gold, aim, dodge and general sections. Two internal values,
 * the number of dummies spawned and the gold each is worth, make up the score's denominator.
 * Serialization writes all four sections after the base data. The statistics list reports only aim
 * and dodge.
 */
using System.Collections.Generic;

public class ResultSpacingAim : ResultMobaData
{
    public ResultsGold resultsGold = new();
    public ResultsAim resultsAim = new();
    public ResultsDodge resultsDodge = new();
    public ResultsGeneral resultsGeneral = new();
    
    //Internal variables
    public int spawnedDummies;
    /// <summary>
    /// Multiplied by spawnedDummies to give the gold total that scores 100: 10 dummies at 50 gold
    /// each make 500.
    /// </summary>
    public int dummyGoldValue;

    public override void InitializeValues()
    {
        //Set Gold Values
        resultsGold.TotalGold = 0;
        resultsGold.GoldLost = 0;
        
        //Set Aim values
        resultsAim.abilityHits = 0;
        resultsAim.abilityMisses = 0;
        
        //Set Dodge values
        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;
        
        
        //Set internal values
        spawnedDummies = 0;
        dummyGoldValue = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsAim.Serialize(fs);
        resultsDodge.Serialize(fs);
        resultsGeneral.Serialize(fs);
        resultsGold.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsAim.Deserialize(fs);
        resultsDodge.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
        resultsGold.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        // Gold collected as a percentage of spawnedDummies * dummyGoldValue, with a negative total
        // scoring 0. Example: 300 gold from 10 dummies worth 50 each gives 300/500*100 = 60.
        float score = (resultsGold.TotalGold < 0 ?
            0f : (float)resultsGold.TotalGold / (spawnedDummies * dummyGoldValue) * 100);
        
        // In survival the raw gold total is the score.
        this.score = EasingUtil.IsSurvival(trainingTitle.trainingKey)
            ? resultsGold.TotalGold
            : (int)score;
    }

    public override StatisticsLists GetStatisticsList()
    {
        var statistics = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var spyderStatistics = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        resultsAim.ToStatistics(ref statistics, ref spyderStatistics);
        resultsDodge.ToStatistics(ref statistics, ref spyderStatistics);

        return new StatisticsLists(statistics, spyderStatistics);
    }
}
