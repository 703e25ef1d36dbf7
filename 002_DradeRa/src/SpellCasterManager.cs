/*
 * Manages a champion's six casting slots. Abilities take the low indices in the order of the
 * champion data, and summoner spells take indices 4 and 5. A CastingSlot turns key presses into
 * CastData, built from the caster's position and the mouse raycast, and forwards it to its
 * casteable's input handler. SpellCasterManager.StartCasting gates every cast on recast, cooldown,
 * target, lockout and busy state. The manager also tracks channeling and remembers the casteable
 * between StartCast and FinishedCasting. Awake clones and instantiates the ability slots, and
 * SetSummonerSpells fills and clones the summoner slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so that the champion data asset can hold slots. The manager works on clones and
/// never on the stored slots themselves.
/// </summary>
[Serializable]
public abstract class CastingSlot : ICloneable
{
    public BaseCasteable baseCasteablePrefab;

    // Key bindings per slot, set by each subclass - only the getters are public.
    protected KeyAction _keyAction = KeyAction.evtCastSpell1;
    protected KeyAction _selfCastKeyAction = KeyAction.evtSelfCastSpell1;
    protected KeyAction _normalCastKeyAction = KeyAction.evtNormalCastSpell1;
    protected KeyAction _smartCastKeyAction = KeyAction.evtSmartCastSpell1;

    BaseCasteable _baseCasteable;
    SpellCasterManager _spellCaster;

    public BaseCasteable BaseCasteable => _baseCasteable;
    public KeyAction keyAction => _keyAction;
    public KeyAction selfCastKeyAction => _selfCastKeyAction;
    public KeyAction normalCastKeyAction => _normalCastKeyAction;
    public KeyAction smartCastKeyAction => _smartCastKeyAction;
    public abstract void SetKeyActions(int slotIndex);

    /// <summary>
    /// React to keypress of player
    /// </summary>
    public void OnKeyPressed()
    {
        // The slot's main key action selects which path runs: the smart-cast setting for that key
        // decides between smart and normal cast.
        if (InputManager.GetSmartCast(keyAction))
        {
            OnKeyPressedSmartCast();
            return;
        }

        OnKeyPressedNormalCast();
    }

    public void OnKeyPressedNormalCast()
    {
        // Each press builds fresh data, using the caster's current position as the cast start and
        // the terrain point and actor under the mouse as targets.
        var castData = new CastData(_spellCaster.transform.position, CameraController.mouseRayCastData.hitTerrainPosition, CameraController.mouseRayCastData.hoveredActor);
        BaseCasteable.CasteableInputHandler.OnKeyPressed(castData);
    }

    public void OnKeyPressedSmartCast()
    {
        var castData = new CastData(_spellCaster.transform.position, CameraController.mouseRayCastData.hitTerrainPosition, CameraController.mouseRayCastData.hoveredActor);
        BaseCasteable.CasteableInputHandler.OnKeyPressedSmartCast(castData);
    }

    public void OnSelfCast()
    {
        // A self-cast names the caster's own champion as the target actor and always goes through
        // the smart-cast path.
        var castData = new CastData(_spellCaster.transform.position, CameraController.mouseRayCastData.hitTerrainPosition, _spellCaster.ChampionController);
        BaseCasteable.CasteableInputHandler.OnKeyPressedSmartCast(castData);
    }

    /// <summary>
    /// Sets this casting slot instance.
    /// </summary>
    public void SetInstance(BaseCasteable instancedCastable)
    {
        _baseCasteable = instancedCastable;
    }

    /// <summary>
    /// React to keypress release of player
    /// </summary>
    public void OnKeyReleased()
    {
        var castData = new CastData(_spellCaster.transform.position, CameraController.mouseRayCastData.hitTerrainPosition, CameraController.mouseRayCastData.hoveredActor);
        if (InputManager.GetSmartCast(keyAction))
        {
            OnKeyReleasedSmartCast();
            return;
        }

        OnKeyReleasedNormalCast();
    }

    public void OnKeyReleasedNormalCast()
    {
        var castData = new CastData(_spellCaster.transform.position, CameraController.mouseRayCastData.hitTerrainPosition, CameraController.mouseRayCastData.hoveredActor);
        BaseCasteable.CasteableInputHandler.OnKeyReleased(castData);
    }

    public void OnKeyReleasedSmartCast()
    {
        var castData = new CastData(_spellCaster.transform.position, CameraController.mouseRayCastData.hitTerrainPosition, CameraController.mouseRayCastData.hoveredActor);
        BaseCasteable.CasteableInputHandler.OnKeyReleasedSmartCast(castData);
    }

    public void SetCaster(SpellCasterManager caster)
    {
        _spellCaster = caster;
    }

    public object Clone()
    {
        // MemberwiseClone is shallow, so a clone shares the prefab reference, and SetInstance
        // afterward gives it its own casteable.
        return this.MemberwiseClone();
    }
}

[Serializable]
public class AbilitySlot : CastingSlot
{
    public override void SetKeyActions(int slotIndex)
    {
        // Builds enum names from the index, so a slotIndex of 3 gives evtCastSpell3. Enum.Parse
        // throws when no member of that name exists.
        _keyAction = Enum.Parse<KeyAction>("evtCastSpell" + slotIndex);
        _selfCastKeyAction = Enum.Parse<KeyAction>("evtSelfCastSpell" + slotIndex);
        _normalCastKeyAction = Enum.Parse<KeyAction>("evtNormalCastSpell" + slotIndex);
        _smartCastKeyAction = Enum.Parse<KeyAction>("evtSmartCastSpell" + slotIndex);
    }
}

[Serializable]
public class SpellSlot : CastingSlot
{
    public SpellSlotID _spellSlotID = SpellSlotID.SpellSlotF;

    public void SetSpellSlotID(SpellSlotID spellSlotID)
    {
        _spellSlotID = spellSlotID;
    }

    public override void SetKeyActions(int slotIndex)
    {
        // The summoner slots use the avatar-spell bindings, called with 1 for index 4 and 2 for
        // index 5.
        _keyAction = Enum.Parse<KeyAction>("evtCastAvatarSpell" + slotIndex);
        _selfCastKeyAction = Enum.Parse<KeyAction>("evtSelfCastAvatarSpell" + slotIndex);
        _normalCastKeyAction = Enum.Parse<KeyAction>("evtNormalCastAvatarSpell" + slotIndex);
        _smartCastKeyAction = Enum.Parse<KeyAction>("evtSmartCastAvatarSpell" + slotIndex);
    }
}

public class SpellCasterManager : MonoBehaviour
{
    private ChampionController _championController;
    private bool _isChanneling;

    private PlayerSpellCasterInputController _inputController;

    public event Delegates.VoidVoidDelegate OnSpellsSwapped;

    public delegate void OnStartingToCastDelegate(CastingArgs args);

    public event OnStartingToCastDelegate OnStartingToCastEvent;
    public event Delegates.VoidVoidDelegate OnFailedToCastCooldown;
    public event Delegates.VoidVoidDelegate OnFinishedCasting;

    /// <summary>
    /// Fixed size: abilities are written from index 0, and summoner spells at 4 and 5. An entry set
    /// to null disables that slot.
    /// </summary>
    public CastingSlot[] castingSlots = new CastingSlot[6];

    /// <summary>
    /// These lists keep every slot ever configured, even after castingSlots entries are nulled, so
    /// lookups and callbacks still reach disabled abilities.
    /// </summary>
    private List<AbilitySlot> _instantiatedAbilitySlots = new();
    private List<SpellSlot> _instantiatedSpellSlots = new();

    /// <summary>
    /// Set by StartCast and cleared by FinishedCasting. While set, it decides whether Flash may
    /// interrupt.
    /// </summary>
    private BaseCasteable _abilityBeingCasted;

    public ChampionController ChampionController => _championController;
    public bool IsChanneling => _isChanneling;
    public PlayerSpellCasterInputController InputController => _inputController;

    private void Awake()
    {
        _championController = GetComponent<ChampionController>();
        // Needs a ChampionController on the same GameObject, since ConfigureAbilitiesCastingSlots
        // reads its champion data right away.
        ConfigureAbilitiesCastingSlots();
    }

    public void SetInputController(PlayerSpellCasterInputController inputController)
    {
        _inputController = inputController;
    }

    public void ReduceCasteableCooldown(BaseCasteable ability, float secondsToReduce)
    {
        ability.CooldownHandler.ReduceCooldown(secondsToReduce);
    }

    public void ReduceAbilityCooldown(AbilityType abilityName, float secondsToReduce)
    {
        BaseAbility ability = GetAbility(abilityName);

        // Unity's null check, so an ability type that is not found only means there is nothing to
        // reduce.
        if (!ability) return;

        ReduceCasteableCooldown(ability, secondsToReduce);
    }

    public void ResetAllCooldowns()
    {
        foreach (var castingSlot in castingSlots)
        {
            if (castingSlot == null) continue;
            // Reducing by the full remaining cooldown brings each slot's cooldown to zero.
            castingSlot.BaseCasteable.CooldownHandler.ReduceCooldown(castingSlot.BaseCasteable.CooldownHandler.GetRemainingCooldown());
        }
    }

    public BaseAbility GetAbility(AbilityType abilityType)
    {
        BaseAbility _ability = null;

        // There is no break, so if several slots share the type, the last one wins. Every ability
        // slot's data is cast to AbilityDataSO.
        foreach (var instantiatedAbilitySlot in _instantiatedAbilitySlots)
        {
            if (((AbilityDataSO)instantiatedAbilitySlot.BaseCasteable.CasteableData).abilityType == abilityType)
                _ability = (BaseAbility)instantiatedAbilitySlot.BaseCasteable;
        }

        return _ability;
    }

    public List<BaseAbility> GetAllAbilities()
    {
        List<BaseAbility> allAbilities = new();

        foreach (var castingSlot in castingSlots)
        {
            // The pattern match skips empty slots and summoner spells. The bool test also drops
            // casteables whose Unity objects have been destroyed.
            if (castingSlot?.BaseCasteable is BaseAbility ability && ability)
            {
                allAbilities.Add(ability);
            }
        }

        return allAbilities;
    }

    public BaseSummonerSpell GetSummonerSpell(SpellType spellType)
    {
        BaseSummonerSpell _spell = null;

        foreach (var instantiatedSpellSlot in _instantiatedSpellSlots)
        {
            if (((SpellDataSO)instantiatedSpellSlot.BaseCasteable.CasteableData).spellType == spellType)
                _spell = (BaseSummonerSpell)instantiatedSpellSlot.BaseCasteable;
        }

        return _spell;
    }

    /// <summary>
    /// Sets the current index of a summoner spell
    /// </summary>
    public void SetSpellSlot(SpellType spellName, SpellSlotID spellSlotID)
    {
        bool spellFound = false;
        // Unlike GetSummonerSpell, this stops at the first match.
        foreach (var instantiatedSpellSlot in _instantiatedSpellSlots)
        {
            if (((SpellDataSO)instantiatedSpellSlot.BaseCasteable.CasteableData).spellType == spellName)
            {
                instantiatedSpellSlot.SetSpellSlotID(spellSlotID);
                spellFound = true;
                break;
            }
        }

        if (!spellFound)
        {
            Debug.LogWarning(">>>SpellCasterManager: Trying to set SpellSlot but couldn't find spell: " + $"{spellName}");
        }
    }

    public void DisableAllAbilities()
    {
        for (int i = 0; i < castingSlots.Length; i++)
        {
            if (castingSlots[i] == null || castingSlots[i].BaseCasteable == null)
                continue;

            // Only ability slots are cleared; summoner spell slots stay in place.
            if (castingSlots[i].BaseCasteable is BaseAbility)
                castingSlots[i] = null;
        }

        OnSpellsSwapped?.Invoke();
    }

    public void DisableAbility(AbilityType abilityType)
    {
        for (int i = 0; i < castingSlots.Length; i++)
        {
            if (castingSlots[i] == null || castingSlots[i].BaseCasteable == null)
                continue;

            // AbilityType is tested as flags, so a slot is cleared when its type shares any bit
            // with the argument.
            if (castingSlots[i].BaseCasteable is BaseAbility && (((AbilityDataSO)castingSlots[i].BaseCasteable.CasteableData).abilityType & abilityType) != 0)
                castingSlots[i] = null;
        }

        OnSpellsSwapped?.Invoke();
    }

    public void DisableAllAbilitiesExcept(AbilityType abilityType)
    {
        bool foundInSlots = false;

        for (int i = 0; i < castingSlots.Length; i++)
        {
            if (castingSlots[i] == null || castingSlots[i].BaseCasteable == null)
                continue;

            // Keeps abilities sharing a bit with the argument. Summoner spell slots also reach the
            // else branch, so the error logs only when no non-empty slot survives.
            if (castingSlots[i].BaseCasteable is BaseAbility && (((AbilityDataSO)castingSlots[i].BaseCasteable.CasteableData).abilityType & abilityType) == 0)
                castingSlots[i] = null;
            else
                foundInSlots = true;
        }

        if (!foundInSlots)
            Debug.LogError(">>>SpellCasterManager: Trying to disable all abilities except - " + abilityType + " - but the exception was not found.");

        OnSpellsSwapped?.Invoke();
    }

    public void StartCasting(BaseCasteable casteableToCast, CastData castData)
    {
        // The indicator is stopped first, even when the checks below then reject the cast.
        InputController?.StopIndicating();

        // A pending recast wins over every other check, including the cooldown.
        if (casteableToCast.CanRecast)
        {
            casteableToCast.Recast();
            return;
        }

        if (casteableToCast.IsOnCooldown)
        {
            OnFailedToCastCooldown?.Invoke();
            return;
        }

        if (!casteableToCast.CanBeCast)
            return;

        var castingDataTargeted = casteableToCast.CasteableData.castingData is TargetedCastingDataSO;
        // Targeted casts need a target actor that TargetValidation accepts for the owner's team;
        // anything else is dropped silently.
        if (castingDataTargeted && (castData.TargetActor == null || !TargetValidation.IsValidTarget(casteableToCast.Owner.Team, casteableToCast.CasteableData.targetingData, castData.TargetActor)))
            return;

        if (!_championController.StatesLockout.CanCastOtherSpells)
            return;

        // Channeling counts as busy just like the Casting state.
        bool casterIsBusy = _championController.GetState() == ActorStates.Casting || _isChanneling;
        bool casterIsDashing = _championController.GetMovementState() == ActorMovementStates.Dashing;
        if (casterIsBusy || casterIsDashing)
        {
            if (!CanCastWhileBusy(casteableToCast, casterIsBusy, casterIsDashing))
                return;

            // The range check runs only on this busy path; otherwise the champion controller gets
            // the cast unchecked here.
            if (!TargetIsInRange(casteableToCast, castData))
                return;

            // A busy caster can only start instant casts. StartCasting, Cast and the start event
            // all happen here, bypassing the champion controller. A busy cast with a cast time
            // falls through to ToCastAbility below.
            if (casteableToCast.CasteableData.castingData.castTime <= 0)
            {
                casteableToCast.StartCasting(castData);
                casteableToCast.Cast(castData);
                OnStartingToCastEvent?.Invoke(new CastingArgs(casteableToCast, castData));
                return;
            }
        }

        _championController.ToCastAbility(castData, casteableToCast);
    }

    private bool TargetIsInRange(BaseCasteable casteableToCast, CastData castData)
    {
        if (!casteableToCast.RangeHandler.HasCastRange)
            return true;

        // Targeted casts measure to the actor's position, which is non-null here because of the
        // target check in StartCasting. Other casts measure to the terrain point. From a start of
        // (0,0,0) to (3,0,4) the distance is 5, so a range of 5 or more passes.
        Vector3 targetLocation = casteableToCast.CasteableData.castingData is TargetedCastingDataSO ? castData.TargetActor.transform.position : castData.TargetPosition;
        return Vector3.Distance(castData.InitialCastingPosition, targetLocation) <= casteableToCast.RangeHandler.GetCastRange();
    }

    public void StartCast(BaseCasteable casteableToCast, CastData castData)
    {
        // Remembered for CanCastWhileCasting and passed back to the champion controller in
        // FinishedCasting.
        _abilityBeingCasted = casteableToCast;
        OnStartingToCastEvent?.Invoke(new CastingArgs(casteableToCast, castData));
    }

    public void StartChanneling(BaseCasteable casteableToChannel)
    {
        if (casteableToChannel.IsOnCooldown)
        {
            OnFailedToCastCooldown?.Invoke();
            return;
        }

        if (!casteableToChannel.CanBeCast)
            return;

        // A second channel, or a channel during a cast, is refused without any event.
        if (_isChanneling || _championController.GetState() == ActorStates.Casting)
            return;

        _isChanneling = true;
        casteableToChannel.StartChanneling();
    }

    public void StartChannelingCast(BaseCasteable channeledCasteable, CastData castData)
    {
        if (!_isChanneling)
            return;

        // Cleared before StartCasting, because a set flag would make the caster count as busy and
        // block this very cast.
        _isChanneling = false;
        StartCasting(channeledCasteable, castData);
    }

    public void ChannelingExpired()
    {
        _isChanneling = false;
    }

    private bool CanCastWhileBusy(BaseCasteable casteable, bool isCasting, bool isDashing)
    {
        // Flash skips the dashing rule and is governed only by the cast-while-casting check.
        if (casteable is SummonerSpellFlash)
            return CanCastWhileCasting(casteable);

        if (isCasting && !CanCastWhileCasting(casteable))
            return false;

        if (isDashing && !casteable.CasteableData.castingData.canCastWhileDashing)
            return false;

        return true;
    }

    private bool CanCastWhileCasting(BaseCasteable ability)
    {
        // For Flash, the state lockout comes first. Then the current cast's canFlashWhileCasting
        // decides, rather than Flash's own flag, which is used only when nothing is being cast.
        if (ability is SummonerSpellFlash)
        {
            if (!_championController.StatesLockout.CanFlash)
                return false;

            if (_abilityBeingCasted != null)
                return _abilityBeingCasted.CasteableData.castingData.canFlashWhileCasting;
        }

        return ability.CasteableData.castingData.canCastWhileCasting;
    }

    public void FinishedCasting()
    {
        InputController?.StopIndicating();
        // The champion controller is told which casteable finished before the reference is
        // cleared.
        _championController.ToStopCastingAbility(_abilityBeingCasted);
        OnFinishedCasting?.Invoke();
        _abilityBeingCasted = null;
    }

    public void AddCallbackOnHit(AbilityType spellType, Delegates.VoidVoidDelegate function)
    {
        for (int i = 0; i < _instantiatedAbilitySlots.Count; i++)
        {
            // Adds the callback to every slot of that type, not only the first.
            if (((AbilityDataSO)_instantiatedAbilitySlots[i].BaseCasteable.CasteableData).abilityType == spellType)
                _instantiatedAbilitySlots[i].BaseCasteable.AddCallbackOnHitAbility(function);
        }
    }

    public void AddCallbackOnHit(Delegates.VoidVoidDelegate function)
    {
        for (int i = 0; i < _instantiatedAbilitySlots.Count; i++)
            _instantiatedAbilitySlots[i].BaseCasteable.AddCallbackOnHitAbility(function);
    }

    public void AddCallbackOnMiss(Delegates.VoidVoidDelegate function)
    {
        for (int i = 0; i < _instantiatedAbilitySlots.Count; i++)
            _instantiatedAbilitySlots[i].BaseCasteable.AddCallbackOnMissedAbility(function);
    }

    public void AddCallbackOnMiss(AbilityType spellType, Delegates.VoidVoidDelegate function)
    {
        for (int i = 0; i < _instantiatedAbilitySlots.Count; i++)
        {
            // This overload checks the data type before casting; the others assume every ability
            // slot holds AbilityDataSO.
            if (_instantiatedAbilitySlots[i].BaseCasteable.CasteableData is AbilityDataSO && ((AbilityDataSO)_instantiatedAbilitySlots[i].BaseCasteable.CasteableData).abilityType == spellType)
                _instantiatedAbilitySlots[i].BaseCasteable.AddCallbackOnMissedAbility(function);
        }
    }

    public void SetSummonerSpells(SpellType summonerSpellsFlag)
    {
        // The spells come from the SpellSlotsHandler list. Afterward,
        // ConfigureSummonerSpellCastingSlots clones whatever SpellSlots are in indices 4 and 5.
        foreach (var spellSlot in SpellSlotsHandler.GetSpellSlotInfoList())
        {
            SummonerSpellFactory.AddSummonerSpellToActor(this, spellSlot.spellType);
        }

        ConfigureSummonerSpellCastingSlots();
    }

    /// <summary>
    /// Sets in place of Summoner Spell slot.
    /// </summary>
    public void AddSummonerToSpellSlots(SpellSlot spellSlot)
    {
        // Summoner slots sit after the ability indices, so the ID's integer value is offset by 4.
        // SwapSummonerSpells treats index 4 as D and 5 as F.
        var index = (int)spellSlot._spellSlotID + 4;
        castingSlots[index] = spellSlot;
    }

    private void ConfigureAbilitiesCastingSlots()
    {
        for (int i = 0; i < _championController.ChampionDataSo.AbilitySlots.Length; i++)
        {
            AbilitySlot savedAbilitySlot = _championController.ChampionDataSo.AbilitySlots[i];
            if (savedAbilitySlot == null || savedAbilitySlot.baseCasteablePrefab == null)
                continue;

            // The champion data's slot is cloned and the prefab instantiated under this object.
            // CloneSOData is called on each new instance, so the asset keeps its prefab-only
            // state.
            AbilitySlot instancedCastingSlot = savedAbilitySlot.Clone() as AbilitySlot;
            BaseCasteable instancedCastable = Instantiate(instancedCastingSlot.baseCasteablePrefab, transform);
            instancedCastable.CloneSOData();

            instancedCastingSlot.SetInstance(instancedCastable);
            instancedCastingSlot.SetCaster(this);
            // Key actions are numbered from 1, so the slot at index 0 uses evtCastSpell1.
            instancedCastingSlot.SetKeyActions(i + 1);
            castingSlots[i] = instancedCastingSlot;

            _instantiatedAbilitySlots.Add(instancedCastingSlot);
        }
    }

    private void ConfigureSummonerSpellCastingSlots()
    {
        // Only indices 4 and 5 are configured; an empty one is skipped and gets no key binding.
        for (int i = 0; i < 2; i++)
        {
            if (castingSlots[i + 4] == null)
                continue;

            // Each slot is replaced by its own clone, which then receives the caster and key
            // bindings 1 or 2 and is recorded in the instantiated list.
            SpellSlot instancedCastingSlot = castingSlots[i + 4].Clone() as SpellSlot;
            instancedCastingSlot.SetCaster(this);
            instancedCastingSlot.SetKeyActions(i + 1);
            castingSlots[i + 4] = instancedCastingSlot;

            _instantiatedSpellSlots.Add(instancedCastingSlot);
        }
    }

    public void SwapSummonerSpells()
    {
        SpellSlot slotD = castingSlots[4] as SpellSlot;
        SpellSlot slotF = castingSlots[5] as SpellSlot;

        // The swap also runs when only one slot is filled, moving it to the other index and
        // leaving an empty slot behind.
        if (slotD == null && slotF == null)
        {
            Debug.LogWarning(">>>SpellCasterManager: Both summoner spell slots are null. Nothing to swap.");
            return;
        }

        castingSlots[4] = slotF;
        castingSlots[5] = slotD;

        // The ID and key bindings are reset after the swap so that the key follows the position:
        // index 4 is always D with bindings 1, and index 5 is always F with bindings 2.
        SpellSlot newSlotD = castingSlots[4] as SpellSlot;
        if (newSlotD != null)
        {
            newSlotD.SetSpellSlotID(SpellSlotID.SpellSlotD);
            newSlotD.SetKeyActions(1);
        }

        SpellSlot newSlotF = castingSlots[5] as SpellSlot;
        if (newSlotF != null)
        {
            newSlotF.SetSpellSlotID(SpellSlotID.SpellSlotF);
            newSlotF.SetKeyActions(2);
        }

        // SpellSlotsHandler's record of slot IDs is swapped too, keeping it in step with
        // castingSlots.
        SpellSlotsHandler.SwapSpellSlotID();

        OnSpellsSwapped?.Invoke();
    }

    public bool HasSummonerSpells()
    {
        foreach (var castingSlot in castingSlots)
        {
            // Matches any non-null slot whose casteable is a summoner spell, at any index.
            if (castingSlot is { BaseCasteable: BaseSummonerSpell })
            {
                return true;
            }
        }

        return false;
    }
}
