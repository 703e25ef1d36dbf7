/*
 * Holds the dodge counts and per-minion last-hit records of the dodge and last-hit drill. It
 * serializes them after the base result fields and builds the statistics lists from both parts.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultDodgeLastHit : ResultMobaData
{
    public ResultsDodge resultsDodge = new ResultsDodge();
    public ResultsLasthit resultsLasthit = new ResultsLasthit();

    public override void InitializeValues()
    {
        // Resets both counters and replaces the minion list with an empty one.
        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;
        resultsLasthit.lastHitMinionDatas = new List<LastHitMinionData>();
    }
    public override void Serialize(Dictionary<string, object> fs)
    {
        // Base fields are written first, then dodge, then last-hit data.
        base.Serialize(fs);
        resultsDodge.Serialize(fs);
        resultsLasthit.Serialize(fs);
    }
    public override void Deserialize(Dictionary<string, object> fs)
    {
        // Like Serialize, this calls base.Deserialize, so base fields are restored too.
        base.Deserialize(fs);
        resultsDodge.Deserialize(fs);
        resultsLasthit.Deserialize(fs);
    }

    /// <summary>
    /// Totals correctlyLastHitted and totalDeadMinions across the minion records and writes each
    /// record back at its index. The score is trainingTime in survival mode and percentageScore
    /// otherwise.
    /// </summary>
    public override void CalculateScore()
    {
        int correctlyLastHitted = 0;
        int totalDeadMinions = 0;

        int percentageScore = 0;
        // A null list is skipped, which leaves both totals at zero.
        if (resultsLasthit.lastHitMinionDatas != null)
        {
            int count = resultsLasthit.lastHitMinionDatas.Count;
            LastHitMinionData lastHitMinionData;
            for (int i = 0; i < count; i++)
            {
                lastHitMinionData = resultsLasthit.lastHitMinionDatas[i];
                correctlyLastHitted += lastHitMinionData.correctlyLastHitted;
                totalDeadMinions += lastHitMinionData.totalDeadMinions;
                if (resultsLasthit.lastHitMinionDatas.Count != count)
                    resultsLasthit.lastHitMinionDatas.Add(lastHitMinionData);
                else
                {
                    LastHitMinionData lastHitMinionDataActual = resultsLasthit.lastHitMinionDatas[i];
                    lastHitMinionDataActual.correctlyLastHitted = lastHitMinionData.correctlyLastHitted;
                    lastHitMinionDataActual.totalDeadMinions = lastHitMinionData.totalDeadMinions;
                    resultsLasthit.lastHitMinionDatas[i] = lastHitMinionDataActual;
                }
            }
        }
        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : percentageScore;
        Debug.LogError("This training doesn't have a score");
    }
    
    public override StatisticsLists GetStatisticsList(){
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> updatedStatistics = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> updatedRadial = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        // Dodge statistics are appended before last-hit ones, and both go into the same two lists.
        resultsDodge.ToStatistics(ref updatedStatistics,ref updatedRadial);
        resultsLasthit.ToStatistics(ref updatedStatistics,ref updatedRadial);
        return new StatisticsLists(updatedStatistics,updatedRadial);
    }

}
