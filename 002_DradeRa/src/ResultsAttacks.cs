/*
 * Delegates storage and display of attack data to two counter objects. All share the same
 * dictionary and statistics lists.
 */
using System.Collections.Generic;

public class ResultsAttacks : ResultsBase
{
    public AttackStatisticsCounter attackStatisticsCounter;
    public AttackDeviationCounter attackDeviationCounter;

    /// <summary>
    /// The base handles int and float fields of this type. Its two fields hold counter objects, so
    /// the base writes nothing for them, and the counters write into the same dictionary
    /// themselves.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        attackStatisticsCounter.Serialize(fs);
        attackDeviationCounter.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        attackStatisticsCounter.Deserialize(fs);
        attackDeviationCounter.Deserialize(fs);
    }

    /// <summary>
    /// Statistics rows are appended in counter order: the general counter first, then deviation.
    /// </summary>
    public void ToStatistics(ref List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList,
        ref List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList)
    {
        
        attackStatisticsCounter.ToStatistics(ref statisticsList, ref statisticsSpiderList);
        attackDeviationCounter.ToStatistics(ref statisticsList, ref statisticsSpiderList);
    }
}
