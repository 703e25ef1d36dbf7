/*
 * Holds the results of one spacing run: dodge counts, combo, gold totals and a mistake count. It
 * writes them into, and reads them from, a flat string-keyed dictionary. It turns them into a
 * score and into the lists shown on the results screen. The base values are handled first, then
 * each sub-result, then this class's own field.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultSpacingMicrogame : ResultMobaData
{
    public ResultsDodge resultsDodge = new ResultsDodge();
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsGold resultsGold = new ResultsGold();
    public int mistakes = 0;

    public override void InitializeValues()
    {
        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;

        resultsGeneral.maxCombo = 0;

        resultsGold.TotalGold = 0;
        resultsGold.GoldLost = 0;
        mistakes = 0;
    }

    /// <summary>
    /// Every part writes into the same dictionary with Add, which throws on a key that already
    /// exists. So no sub-result may also use the key "mistakes".
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsDodge.Serialize(fs);
        resultsGeneral.Serialize(fs);
        resultsGold.Serialize(fs);

        fs.Add(nameof(mistakes), mistakes);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsDodge.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
        resultsGold.Deserialize(fs);
        mistakes = FSConverter.ToInt(nameof(mistakes), fs);
    }

    /// <summary>
    /// Standard score is the percentage of the gold the passive rate could give over the run. For
    /// example, 450 gold at 10 per second over 60 seconds is 450 / 600 * 100 = 75. A negative total
    /// scores 0, and a result above the ideal is clamped to 100. Survival uses the raw gold total
    /// instead, with no clamp.
    /// </summary>
    public override void CalculateScore()
    {
        float newScore = resultsGold.TotalGold < 0 ? 0 : (float)resultsGold.TotalGold / (float)(resultsGold.goldPerSecond * (float)trainingTime) * 100f;

        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? resultsGold.TotalGold : (int)newScore;

        if (!EasingUtil.IsSurvival(trainingTitle.trainingKey))
        {
            score = Mathf.Clamp(score, 0, 100);
        }
    }

    /// <summary>
    /// Dodge rows come first, then gold rows, then a final row for the mistake count. Only the
    /// dodge and gold sub-results contribute rows here.
    /// </summary>
    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> list = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderList = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> resultStat;

        resultsDodge.ToStatistics(ref list, ref spiderList);
        resultsGold.ToStatistics(ref list, ref spiderList);

        resultStat = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "COMMON.MISTAKES",
            result = mistakes.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Failure
        };

        list.Add(resultStat);

        return new StatisticsLists(list, spiderList);
    }
}
