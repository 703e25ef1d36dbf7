/*
 * Channel settings for range growth: the span from minGrowth to maxGrowth and the time taken to
 * cover it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ChannelGrowthOverTimeData", menuName = "ScriptableObjects/Channel/Growth Over Time Channel")]
public class ChannelGrowthOverTimeData : ChannelData
{
    public float minGrowth;
    public float maxGrowth;
    public float maxGrowthTime;
}
