/*
 * Collects laning results: gold, last hits, aim stats for both sides and hit counters, with gold
 * as the score. GetStatisticsList adds a spider entry for the share of correct last hits.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Result container for TrainingParent_LainingPhaseMicrogame.
/// Includes gold tracking, lasthit info, and player/enemy aim stats.
/// </summary>
public class ResultLainingPhaseMicrogame : ResultMobaData
{
    public ResultsGold ResultsGold = new ResultsGold();
    public ResultsAim PlayerResultsAim = new ResultsAim();
    public ResultsAim EnemyResultsAim = new ResultsAim();
    public ResultsLasthit ResultsLasthit = new ResultsLasthit();

    // Laning-specific counters
    public int EnemyHit = 0;
    public int GotHit = 0;

    public override void InitializeValues()
    {
        ResultsGold.TotalGold = 0;
        ResultsGold.GoldLost = 0;

        PlayerResultsAim.abilityHits = 0;
        PlayerResultsAim.abilityMisses = 0;

        EnemyResultsAim.abilityHits = 0;
        EnemyResultsAim.abilityMisses = 0;

        // Creates the list only when it is null, so a list that already exists is kept.
        if (ResultsLasthit.lastHitMinionDatas == null)
            ResultsLasthit.lastHitMinionDatas = new List<LastHitMinionData>();

        EnemyHit = 0;
        GotHit = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        // Beyond the base fields, only the last-hit and gold blocks are written.
        ResultsLasthit.Serialize(fs);

        ResultsGold.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        ResultsLasthit.Deserialize(fs);

        ResultsGold.Deserialize(fs);

        // Ensures a non-null list after loading, which GetStatisticsList and the manager rely on.
        if (ResultsLasthit.lastHitMinionDatas == null)
            ResultsLasthit.lastHitMinionDatas = new List<LastHitMinionData>();
    }

    public override void CalculateScore()
    {
        // Gold is the primary laning metric — store it as the primary score
        score = ResultsGold.TotalGold;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> resultStatisticDatas = new();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> resultSpiderStatisticDatas = new();

        ResultsGold.ToStatistics(ref resultStatisticDatas, ref resultSpiderStatisticDatas);

        PlayerResultsAim.ToStatistics(ref resultStatisticDatas, ref resultSpiderStatisticDatas);

        ResultsLasthit.ToStatistics(ref resultStatisticDatas, ref resultSpiderStatisticDatas);

        // Last-hit correctness spider entry
        int totalLastHits = 0;
        int correctLastHits = 0;
        List<LastHitMinionData> lastHitDatas = ResultsLasthit.lastHitMinionDatas;
        if (lastHitDatas != null)
        {
            for (int i = 0; i < lastHitDatas.Count; i++)
            {
                correctLastHits += lastHitDatas[i].correctlyLastHitted;
                totalLastHits += lastHitDatas[i].totalDeadMinions;
            }
        }
        // With no dead minions the share counts as 100%; 3 correct out of 4 gives 75, and 2 out of
        // 3 truncates to 66.
        double lastHitPercent = totalLastHits > 0 ? (double)correctLastHits / totalLastHits : 1.0;
        resultSpiderStatisticDatas.Add(new ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            percentage = (int)(lastHitPercent * 100),
            iconId = SpriteListSO.ResultsSpritesEnum.MeleeMinion
        });

        // The spider list built above is passed on with the statistics.
        return new StatisticsLists(resultStatisticDatas, resultSpiderStatisticDatas);
    }
}
