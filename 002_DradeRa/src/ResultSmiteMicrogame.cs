/*
 * Holds the smite microgame results as a general section (hits, failures, max combo) and a smite
 * section, plus a round counter. CalculateScore turns these into a percentage-like score, or uses
 * the round count for survival trainings.
 */
using System.Collections.Generic;

public class ResultSmiteMicrogame : ResultMobaData
{
    public ResultsGeneral resultsGeneral = new();
    public ResultsSmite resultsSmite = new();
    
    // Internal Values
    public int rounds = 0;

    public override void InitializeValues()
    {
        // Only the general counters are reset here.
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
        resultsGeneral.maxCombo = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsSmite.Serialize(fs);
        resultsGeneral.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsSmite.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        // The divisor adds the average smite lost time divided by 1000, which makes the whole
        // division floating-point. Example: 8 hits, 2 failures, combo 4 and an average of 2000
        // give 12/(14+2)*100 = 75.
        float score = ((resultsGeneral.hits + resultsGeneral.maxCombo) / 
                    (resultsGeneral.hits+ resultsGeneral.failures + resultsGeneral.maxCombo + resultsSmite.GetSmiteLostTimeAverage()/1000f) * 100);
        
        // Survival trainings are scored by the number of rounds played.
        this.score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? rounds : (int)score;
    }

    public override StatisticsLists GetStatisticsList()
    {
        var statistics = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var spyderStatistics = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        
        resultsGeneral.ToStatistics(ref statistics, ref spyderStatistics);
        resultsSmite.ToStatistics(ref statistics, ref spyderStatistics);

        return new StatisticsLists(statistics, spyderStatistics);
    }
}
