/// <summary>
/// Swaps a skillshot's casting data partway through a channel. StartChannel installs the first data
/// with static indicators, and the first time update at or past timeForSecondAbility installs the
/// second data with dynamic indicators. _secondAbilitySet limits that swap to once per channel and
/// is reset on every start. The casteable must be an AbilitySkillshot and ChannelData a
/// ChannelChangeSkillshotOverTimeData, because either cast yields null otherwise.
/// </summary>
public class ChannelChangeSkillshotOverTime : ChannelBeforeCast
{
    protected bool _secondAbilitySet = false;
    public ChannelChangeSkillshotOverTimeData ChannelAbilityChangeData => ChannelData as ChannelChangeSkillshotOverTimeData;
    protected AbilitySkillshot _abilitySkillshot => _casteable as AbilitySkillshot;

    public override void StartChannel()
    {
        base.StartChannel();
        _secondAbilitySet = false;
        _abilitySkillshot.SetCastingData(ChannelAbilityChangeData.firstAbilityData);
        _abilitySkillshot.IndicatorManager.SetStaticIndicatorsState(true);
        _abilitySkillshot.IndicatorManager.SetDynamicIndicatorsState(false);
    }

    public override void UpdateChanneledTime(float channeledTime)
    {
        base.UpdateChanneledTime(channeledTime);

        if (channeledTime >= ChannelAbilityChangeData.timeForSecondAbility && !_secondAbilitySet)
        {
            _secondAbilitySet = true;
            _abilitySkillshot.SetCastingData(ChannelAbilityChangeData.secondAbilityData);
            _abilitySkillshot.IndicatorManager.SetStaticIndicatorsState(false);
            _abilitySkillshot.IndicatorManager.SetDynamicIndicatorsState(true);
        }
    }
}
