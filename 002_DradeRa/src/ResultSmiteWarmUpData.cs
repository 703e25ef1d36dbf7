/*
 * Holds the results of a smite warm-up run: hit and failure counts, smite reaction times and a
 * round count. It serializes both result groups into the shared dictionary after the base data. It
 * turns them into a score and adds both groups to the specific and spider statistic lists.
 */
using System.Collections.Generic;

public class ResultSmiteWarmUpData : ResultData
{
    #region Results
    
    public ResultsGeneral resultsGeneral = new();
    public ResultsSmite resultsSmite = new();
    /// <summary>
    /// Round count. In survival it is used as the score instead of the accuracy formula.
    /// </summary>
    public int rounds;
    #endregion

    #region SpecificMethods
    
    /// <summary>
    /// Resets only the hit and failure counts.
    /// </summary>
    public override void InitializeValues()
    {
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsGeneral.Serialize(fs);
        resultsSmite.Serialize(fs);
    }
    
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
        resultsSmite.Deserialize(fs);
    }
    
    public override void CalculateScore()
    {
        // Hits are divided by the sum of hits, failures and the average lost smite time in
        // seconds, then shown as a percentage. Example: 8 hits, 2 failures and a 500 ms average
        // give 8 / 10.5 * 100, which is 76 after the int cast.
        var score = resultsGeneral.hits / (resultsGeneral.hits + resultsGeneral.failures + resultsSmite.GetSmiteLostTimeAverage() / 1000f) * 100;
        this.score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? rounds : (int)score;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> specificStatistics = new();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderStatistics = new();
        resultsGeneral.ToStatistics(ref specificStatistics, ref spiderStatistics);
        resultsSmite.ToStatistics(ref specificStatistics, ref spiderStatistics);
        return new StatisticsLists(specificStatistics, spiderStatistics);
    }
    
    #endregion
}
