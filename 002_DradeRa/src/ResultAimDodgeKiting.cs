/*
 * Holds the results of a kiting training as five stat sections. It writes and reads each section
 * into one shared dictionary in a fixed order and scores the run either by aim accuracy or, in
 * survival, by time. GetStatisticsList has each section add its entries to a button list and a
 * spider list, in the same section order.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
public class ResultAimDodgeKiting : ResultMobaData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsAim resultsAim = new ResultsAim();
    public ResultsDodge resultsDodge = new ResultsDodge();
    public ResultsAttacks ResultsAttacks = new ResultsAttacks();
    public ResultsEnemyChampions resultsEnemyChampions = new ResultsEnemyChampions();

    /// <summary>
    /// Only the dodge, aim, enemy-attack and dodge-time values are reset here. resultsGeneral and
    /// ResultsAttacks keep their current values.
    /// </summary>
    public override void InitializeValues()
    {
        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;

        resultsAim.abilityHits = 0;
        resultsAim.abilityMisses = 0;

        resultsEnemyChampions.enemyAttacksReceived = 0;

        resultsDodge.maximumDodgeTime = 0f;
    }

    /// <summary>
    /// The base data goes in first, followed by the sections in the same order used by Deserialize.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsGeneral.Serialize(fs);
        resultsAim.Serialize(fs);
        resultsDodge.Serialize(fs);
        ResultsAttacks.Serialize(fs);
        resultsEnemyChampions.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
        resultsAim.Deserialize(fs);
        resultsDodge.Deserialize(fs);
        ResultsAttacks.Deserialize(fs);
        resultsEnemyChampions.Deserialize(fs);
    }

    /// <summary>
    /// Accuracy is a whole-number percentage truncated toward zero. For example, 7 hits and 3
    /// misses give 70, and no attempts give 0. Survival trainings score by trainingTime instead.
    /// </summary>
    public override void CalculateScore()
    {
        int s = 0;
        if (resultsAim.abilityHits + resultsAim.abilityMisses != 0)
            s = (100 * resultsAim.abilityHits) / (resultsAim.abilityHits + resultsAim.abilityMisses);

        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : s;
    }

    /// <summary>
    /// Each section appends to both lists by ref, so the section order sets the display order.
    /// </summary>
    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> buttonStatistics =
            new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderStatistics =
            new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        resultsGeneral.ToStatistics(ref buttonStatistics, ref spiderStatistics);
        resultsAim.ToStatistics(ref buttonStatistics, ref spiderStatistics);
        resultsDodge.ToStatistics(ref buttonStatistics, ref spiderStatistics);
        ResultsAttacks.ToStatistics(ref buttonStatistics, ref spiderStatistics);
        resultsEnemyChampions.ToStatistics(ref buttonStatistics, ref spiderStatistics);

        return new StatisticsLists(buttonStatistics, spiderStatistics);
    }
}
