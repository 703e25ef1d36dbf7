/*
 * Grows a casteable's range while channelling. Indicators are initialized with the full growth
 * span, and each time update sets the range from the channeled time, converted through
 * EasingUtil.EspaceLolToUni.
 */
using UnityEngine;

public class ChannelChargeRange : ChannelBeforeCast
{
    private const float CHANNEL_GROWTH_TICK_RATE = 0.25f;

    public ChannelGrowthOverTimeData ChannelGrowthOverTimeData => ChannelData as ChannelGrowthOverTimeData;

    public override void Initialize(BaseCasteable casteable)
    {
        base.Initialize(casteable);
        _casteable.InitializeAbilityIndicators(EasingUtil.EspaceLolToUni(ChannelGrowthOverTimeData.maxGrowth - ChannelGrowthOverTimeData.minGrowth));
    }

    public override void UpdateChanneledTime(float channeledTime)
    {
        base.UpdateChanneledTime(channeledTime);
        
        // Size runs from minGrowth to maxGrowth over maxGrowthTime. For example, with min 100, max
        // 300 and time 2, one second gives 200, and later times stay at 300.
        float currentAbilitySize = Mathf.Lerp(ChannelGrowthOverTimeData.minGrowth, ChannelGrowthOverTimeData.maxGrowth,
            channeledTime / ChannelGrowthOverTimeData.maxGrowthTime);

        _casteable.SetAbilityRange(EasingUtil.EspaceLolToUni(Mathf.Clamp(currentAbilitySize, ChannelGrowthOverTimeData.minGrowth,
            ChannelGrowthOverTimeData.maxGrowth)));
    }
}
