/*
 * A skillshot with a blocking window that runs from StartCasting until Execute. While the window
 * is open, the owner cannot cast other spells, a ghost trail plays, and each effect list the owner
 * receives from an ability is emptied and OnAbilityBlocked is raised. Awake adds a FioraWTrail
 * component to the champion's object and gives it the material and colours. StartAbilityEffect and
 * EndAbilityEffect must pair up, because they subscribe and unsubscribe the same handler and set
 * and clear the same spell lock.
 */
using System.Collections.Generic;
using UnityEngine;

public class FioraW : AbilitySkillshot
{
    public Delegates.VoidVoidDelegate OnAbilityBlocked;
    [SerializeField] private Material _materialTrailVFX;

    private FioraWTrail _trailMaterial;
    [ColorUsageAttribute(true, true)]
    [SerializeField] private Color _initialColor;
    [ColorUsageAttribute(true, true)]
    [SerializeField] private Color _finalColor;


    protected override void Awake()
    {
        base.Awake();
        // The trail component is added to the champion's object, not to this ability's object.
        _trailMaterial = _spellCaster.ChampionController.gameObject.AddComponent<FioraWTrail>();
        _trailMaterial.SetMaterial(_materialTrailVFX);
        _trailMaterial.SetInitialAndFinalColor(_initialColor, _finalColor);
    }

    public override void StartCasting(CastData castData)
    {
        base.StartCasting(castData);
        StartAbilityEffect();
    }

    public override void Execute(CastData castData)
    {
        base.Execute(castData);
        EndAbilityEffect();
    }

    private void StartAbilityEffect()
    {
        Owner.OnActorReceivedAbility += ClearEffects;
        Owner.StatesLockout.CanCastOtherSpells = false;
        _trailMaterial.Play();
    }

    private void EndAbilityEffect()
    {
        Owner.OnActorReceivedAbility -= ClearEffects;
        Owner.StatesLockout.CanCastOtherSpells = true;

        _trailMaterial.Stop();
    }

    private void ClearEffects(List<IEffect> effects)
    {
        // The list passed in is emptied in place, so its effects are dropped for that delivery.
        effects.Clear();
        OnAbilityBlocked?.Invoke();
    }
}
