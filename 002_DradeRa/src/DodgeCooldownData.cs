/*
 * Result record for the dodge-cooldown training, holding general, aim and dodge counters and
 * turning them into a score and statistics lists. InitializeValues zeroes the counters before a
 * run. Serialize and Deserialize handle the base fields and then the three result groups in the
 * same order.
 */
using System.Collections.Generic;
using static SpriteListSO;

public class DodgeCooldownData : ResultData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsDodge resultsDodge = new ResultsDodge();
    public ResultsAim resultsAim = new ResultsAim();
    
    public override void InitializeValues()
    {
        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;
        resultsDodge.maximumDodgeTime = 0;

        resultsAim.abilityHits = 0;
        resultsAim.abilityMisses = 0;

        resultsGeneral.maxCombo = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        this.resultsGeneral.Serialize(fs);
        this.resultsAim.Serialize(fs);
        this.resultsDodge.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        this.resultsGeneral.Deserialize(fs);
        this.resultsAim.Deserialize(fs);
        this.resultsDodge.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        // The dodge share is worth up to 40 points, aim share up to 30, and the longest dodge
        // streak relative to training time up to 30, each using integer division. Example: 8
        // dodged of 10 gives 32, 3 hits of 4 gives 22, a 45.7 s streak in 90 s gives 45*30/90 =
        // 15, so the total is 69. Each part is 0 when its denominator would be 0.
        int normalizedDodgedValue = resultsDodge.abilitiesDodged + resultsDodge.abilitiesReceived > 0 ? (40 * resultsDodge.abilitiesDodged) / (resultsDodge.abilitiesDodged + resultsDodge.abilitiesReceived) : 0;

        int normalizedAimValue = resultsAim.abilityHits + resultsAim.abilityMisses > 0 ? (30 * resultsAim.abilityHits) / (resultsAim.abilityHits + resultsAim.abilityMisses) : 0;
        normalizedDodgedValue += normalizedAimValue;

        int normalizeMaxTimeValue = resultsDodge.maximumDodgeTime > 0 && trainingTime > 0 ? ((int)resultsDodge.maximumDodgeTime * 30) / trainingTime : 0;
        normalizedDodgedValue += normalizeMaxTimeValue;

        // Survival runs are scored by trainingTime instead of the combined value.
        score = EasingUtil.IsSurvival(this.trainingTitle.trainingKey) ? trainingTime : normalizedDodgedValue;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<ResultsSpritesEnum>> generalStatisticsList = new List<ResultStatisticData<ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<ResultsSpritesEnum>> spiderStatisticsList = new List<ResultSpiderStatisticData<ResultsSpritesEnum>>();

        // Each group appends to the same two lists, so entries appear in general, aim, dodge
        // order.
        resultsGeneral.ToStatistics(ref generalStatisticsList, ref spiderStatisticsList);
        resultsAim.ToStatistics(ref generalStatisticsList, ref spiderStatisticsList);
        resultsDodge.ToStatistics(ref generalStatisticsList, ref spiderStatisticsList);

        return new StatisticsLists(generalStatisticsList, spiderStatisticsList);
    }
}
