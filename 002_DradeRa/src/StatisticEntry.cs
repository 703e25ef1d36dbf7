/// <summary>
/// One statistic record: a long timestamp, a level and a score.
/// </summary>
public struct StatisticEntry
{
    public long timeStamp;
    public int level;
    public int score;
}
