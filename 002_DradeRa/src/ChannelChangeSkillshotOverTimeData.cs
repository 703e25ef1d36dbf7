/*
 * Asset settings for the two-stage skillshot channel: the channel time at which the casting data
 * switches, and both casting data sets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ChannelChangeSkillshotOverTimeData", menuName = "ScriptableObjects/Channel/Skillshot Change Over Time Channel")]
public class ChannelChangeSkillshotOverTimeData : ChannelData
{
    public float timeForSecondAbility;
    public CastingDataSO firstAbilityData;
    public CastingDataSO secondAbilityData;
}
