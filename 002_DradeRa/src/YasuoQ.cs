/*
 * Cycles a skillshot through three stages by Gathering Storm stack count. SetSpellByStacks picks
 * the matching casting and ability data, and it shows the area display and VFX only at two stacks.
 * A cast below two stacks listens to its pawn's hits and applies the stack buff at most once,
 * while a cast at two stacks removes the buff instead. Cast time and cooldown shrink with the
 * owner's additional attack speed, and SetAlwaysCastTornado pins the stage at two.
 */
using UnityEngine;

public class YasuoQ : AbilitySkillshot
{
    [SerializeField] private AbilityDataSO firstAbilityData;
    [SerializeField] private AbilityDataSO secondAbilityData;
    [SerializeField] private AbilityDataSO thirdAbilityData;
    [SerializeField] private CastingDataSO firstCastingData;
    [SerializeField] private CastingDataSO secondCastingData;
    [SerializeField] private CastingDataSO thirdCastingData;
    [SerializeField] private Buff _buff;

    [SerializeField] private Texture _attackAreaTexture;
    [SerializeField] private GameObject _areaVFXPrefab;

    bool _gotAStackThisCast = false;
    int _gatheringStormStacks = 0;
    private const float BASE_CAST_TIME = 0.35f;
    private bool _hasMaxStacks => _gatheringStormStacks == 2 || _alwaysCastTornado;

    RangeDisplay _attackArea;
    GameObject _areaVFX;
    protected override void Start()
    {
        base.Start();
        // Applies the initial casting data and indicator size; SetSpellByStacks(0) below then
        // replaces them with the first stage.
        ChangeCastingData(_casteableData.castingData);

        _areaVFX = Instantiate(_areaVFXPrefab);
        _areaVFX.AddComponent<FollowTarget>().SetTarget(Owner.transform);
        _areaVFX.SetActive(false);

        _attackArea = this.gameObject.AddComponent<RangeDisplay>();
        // The area display always uses the third stage's range, because it is only visible at two
        // stacks.
        _attackArea.SetRange(new RangeDisplayFloat(thirdAbilityData.castingData.casteablePawnData.GetAbilityRange()));
        _attackArea.SetSprite(_attackAreaTexture);

        SetSpellByStacks(0);
    }

    protected override void SetPawnCallbacks(ICasteablePawn instantiatedCasteablePawn)
    {
        base.SetPawnCallbacks(instantiatedCasteablePawn);

        _gotAStackThisCast = false;

        // _gotAStackThisCast was reset just above, so a pawn that hits several targets still
        // grants one stack.
        if (!_hasMaxStacks) instantiatedCasteablePawn.OnPawnHitEvent += ApplyGatheringStormOnHit;
        else Owner.BuffManager.RemoveBuff(_buff.BuffKey);
    }

    public override float GetCastTime()
    {
      float result;
      // For example, additional attack speed 0.48 gives 0.035 * 2 = 0.07, so the cast takes 0.28
      // at either stage. At two stacks, 0.07 is the cap; below that, the cap is 0.175.
      if (_hasMaxStacks)
        result = BASE_CAST_TIME - Mathf.Min(0.035f * (Owner.GetAdditionalAttackSpeed() / 0.24f), 0.070f);
      else
        result = BASE_CAST_TIME - Mathf.Min(0.035f * (Owner.GetAdditionalAttackSpeed() / 0.24f), 0.175f);
      // The animation speed follows the same ratio, for example 0.35 / 0.28 = 1.25, so the clip
      // ends with the cast.
      Owner.AnimatorController.SetFloatParameter("AbilityQSpeed", BASE_CAST_TIME / result);
      return result;
    }
 
    public override float GetCooldown()
    {
      // For example, additional attack speed 0.835 gives 0.5, halving the cooldown; the reduction
      // caps at 0.67.
      return _casteableData.coolDown * (1f - Mathf.Min(Owner.GetAdditionalAttackSpeed() / 1.67f, 0.67f));
    }

    private void ApplyGatheringStormOnHit()
    {
        if (!_gotAStackThisCast) { 
            _gotAStackThisCast = true;
            Owner.BuffManager.ApplyBuff(_buff, Owner.ActorDataSo.Keyname);
        }
    }

    public void SetSpellByStacks(int stackCount)
    {
        // Stack counts other than 0, 1 or 2 match no case and leave the current data in place.
        _gatheringStormStacks = _alwaysCastTornado ? 2 : stackCount;
        _attackArea.SetVisible(_hasMaxStacks);
        _areaVFX.SetActive(_hasMaxStacks);
        switch (_gatheringStormStacks)
        {
            case 0:
                ChangeCastingData(firstCastingData);
                SetCasteableData(firstAbilityData);
                break;
            case 1:
                ChangeCastingData(secondCastingData);
                SetCasteableData(secondAbilityData);
                break;
            case 2:
                ChangeCastingData(thirdCastingData);
                SetCasteableData(thirdAbilityData);
                break;
        }
    }

    private void ChangeCastingData(CastingDataSO castingData)
    {
        SetCastingData(castingData);
        IndicatorManager.SetStaticIndicatorsSize(castingData.casteablePawnData.GetIndicatorSize(), this);
    }

    public override void CasteableInterrupt()
    {
        _cooldownHandler.SetOnCooldown(0.1f);
    }

    private bool _alwaysCastTornado = false;
    public void SetAlwaysCastTornado() { _alwaysCastTornado = true; }
}
