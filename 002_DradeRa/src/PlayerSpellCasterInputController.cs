/*
 * Reads spell keys each frame, routes them to the casting slots of a SpellCasterManager, and
 * tracks the single casteable whose targeting indicator is shown. StartIndicating either casts at
 * once, recasts, or makes a casteable the indicated one. While a casteable is indicated, the
 * select click casts it at the terrain point and actor under the mouse, and the move click cancels
 * it. Casts with a ChannelBeforeCast go through the manager's channeling path, and the others
 * start directly. Input is skipped while the champion is dead.
 */
using UnityEngine;

public class PlayerSpellCasterInputController : APlayerInputComponent
{
    public BaseCasteable CurrentlyIndicatingCasteable => _currentlyIndicatingCasteable;
    private readonly SpellCasterManager _spellCaster;
    private BaseCasteable _currentlyIndicatingCasteable;

    public PlayerSpellCasterInputController(ChampionController championController, SpellCasterManager spellCaster) :
        base(championController)
    {
        _spellCaster = spellCaster;
        // Registered here and again in Initialize, so the manager points back to this controller
        // either way.
        _spellCaster.SetInputController(this);
    }

    public void Initialize()
    {
        _spellCaster.SetInputController(this);
    }

    protected override bool CanProcessInput() =>
        base.CanProcessInput() && _championController.GetState() != ActorStates.Dead;

    protected override void ProcessInput()
    {
        // The indicated casteable's clicks are checked before the slot keys are read in the same
        // frame.
        ProcessIndicatingAbility();
        ProcessSpellInput();
    }

    public override void OnInputEnabled()
    {
    }

    public override void OnInputDisabled()
    {
    }

    private void ProcessSpellInput()
    {
        // Null slots are skipped.
        foreach (CastingSlot castingSlot in _spellCaster.castingSlots)
        {
            if (castingSlot == null)
                continue;

            // The else-if chain handles at most one key event per slot per frame. The order is:
            // slot key down, slot key up, self-cast, normal-cast down and up, then smart-cast down
            // and up.
            if (InputManager.GetKeyDown(castingSlot.keyAction))
            {
                castingSlot.OnKeyPressed();
            }
            else if (InputManager.GetKeyUp(castingSlot.keyAction))
            {
                castingSlot.OnKeyReleased();
            }
            else if (InputManager.GetKeyDown(castingSlot.selfCastKeyAction) && CanCasteableBeSelfCasted(castingSlot.BaseCasteable))
            {
                // A self-cast key press is honoured only for casteables accepted by
                // CanCasteableBeSelfCasted; otherwise the chain goes on to the normal and smart
                // cast checks.
                castingSlot.OnSelfCast();
            }
            else if (InputManager.GetKeyDown(castingSlot.normalCastKeyAction))
            {
                castingSlot.OnKeyPressedNormalCast();
            }
            else if (InputManager.GetKeyUp(castingSlot.normalCastKeyAction))
            {
                castingSlot.OnKeyReleasedNormalCast();
            }
            else if (InputManager.GetKeyDown(castingSlot.smartCastKeyAction))
            {
                castingSlot.OnKeyPressedSmartCast();
            }
            else if (InputManager.GetKeyUp(castingSlot.smartCastKeyAction))
            {
                castingSlot.OnKeyReleasedSmartCast();
            }
        }
    }

    private bool CanCasteableBeSelfCasted(BaseCasteable casteable)
    {
        // Only summoner spells, self-targeted abilities and targeted abilities qualify, so any
        // other casteable ignores the self-cast key.
        return (casteable is BaseSummonerSpell) || (casteable is AbilitySelfTargeted) || (casteable is AbilityTargeted);
    }

    private void ProcessIndicatingAbility()
    {
        if (_currentlyIndicatingCasteable == null)
            return;

        // A recastable indicated casteable is recast on every frame it stays indicated, without
        // waiting for a click.
        if (_currentlyIndicatingCasteable.CanRecast)       
            _currentlyIndicatingCasteable.Recast();
        else
        {
            // The move click cancels targeting except while channeling, so a channel keeps its
            // indicator.
            if (InputManager.GetKeyDown(KeyAction.evtPlayerMoveClick) &&
                _championController.GetState() != ActorStates.Channeling)
            {
                StopIndicating();
                return;
            }

            if (InputManager.GetKeyDown(KeyAction.evtPlayerSelectClick))
            {
                // Cast data starts at the caster's position and aims at the terrain point and
                // hovered actor from this frame's mouse raycast.
                CastData castData = new CastData(_spellCaster.transform.position,
                    CameraController.mouseRayCastData.hitTerrainPosition,
                    CameraController.mouseRayCastData.hoveredActor);
                StartCasting(_currentlyIndicatingCasteable, castData);
            }
        }
    }

    private void StartCasting(BaseCasteable abilityToCast, CastData castData)
    {
        // Casteables with a channel phase go through StartChannelingCast, and the others go
        // straight to StartCasting.
        if (abilityToCast.ChannelBeforeCast != null)
        {
            _spellCaster.StartChannelingCast(abilityToCast, castData);
        }
        else
        {
            _spellCaster.StartCasting(abilityToCast, castData);
        }
    }

   
    public void StartIndicating(BaseCasteable casteableToIndicate)
    {
        // With no indicators, or when castWithoutIndicating is set, the casteable is cast at once
        // at the mouse position, before any recast or cooldown check.
        if (!casteableToIndicate.IndicatorManager.HasIndicators ||
            casteableToIndicate.CasteableData.castingData.castWithoutIndicating)
        {
            CastData castData = new CastData(_spellCaster.transform.position,
                CameraController.mouseRayCastData.hitTerrainPosition,
                CameraController.mouseRayCastData.hoveredActor);
            StartCasting(casteableToIndicate, castData);
            return;
        }

        // A recast takes priority over the cooldown check and leaves the indicated casteable
        // unchanged.
        if (casteableToIndicate.CanRecast)
        {
            casteableToIndicate.Recast();
        }
        else 
        {
            // A casteable on cooldown is ignored, and the current indicator stays.
            if (casteableToIndicate.IsOnCooldown) 
                return;
            
            // Only one indicator is shown at a time: the previous one is switched off before the
            // new one is switched on.
            if (_currentlyIndicatingCasteable != null)
                StopIndicating();
            
            _currentlyIndicatingCasteable = casteableToIndicate;
            casteableToIndicate.IndicatorManager.SetIndicationState(true);
        }
    }

    public void StopIndicating()
    {
        // Does nothing when nothing is indicated; otherwise it turns the indicator off and clears
        // the reference.
        if (_currentlyIndicatingCasteable != null)
        {
            _currentlyIndicatingCasteable.IndicatorManager.SetIndicationState(false);
            _currentlyIndicatingCasteable = null;
        }
    }
}
