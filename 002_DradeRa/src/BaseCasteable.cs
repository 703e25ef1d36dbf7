/*
 * Base for anything a caster can cast. In Awake it finds the SpellCasterManager in its parents,
 * and on itself the indicator manager and optional ChannelBeforeCast. It also creates the cooldown
 * and range handlers and collects the IEffect components it will apply. A cast runs StartCasting
 * (the sound, plus a BEFORE_CAST cooldown), then Cast, which resets the per-cast hit flag, calls
 * the subclass's Execute, starts an AFTER_CAST cooldown and raises the cast event. Pawns and
 * subclasses report back through the hit, miss and execution-finished triggers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class BaseCasteable : MonoBehaviour, IDamageSource
{
    [SerializeField] protected CasteableData _casteableData;
    protected List<IEffect> _effects = new List<IEffect>();
    protected SpellCasterManager _spellCaster;
    protected float _casteableRange;
    protected float _casteableWidth;

    /// <summary>
    /// Set by the first hit of a cast and cleared in Cast. It blocks later hits only while
    /// _canHitMoreThanOnceOnEachCast is false.
    /// </summary>
    protected bool _alreadyHitOnThisCast = false;
    /// <summary>
    /// Start sets this true; while it stays true, repeat hits within one cast are never skipped.
    /// </summary>
    protected bool _canHitMoreThanOnceOnEachCast = false;
    bool _canRecast = false;

    protected CasteableCooldownHandler _cooldownHandler;
    protected AbilityRangeHandler _rangeHandler;
    protected PreCasteableIndicatorManager _indicatorManager;
    protected ChannelBeforeCast _channelBeforeCast;

    /// <summary>
    /// Starts as single-cast input, and Start hands it this casteable.
    /// </summary>
    public AbstractCasteableInputHandler CasteableInputHandler = new SingleCastInputHandler();
    public List<IEffect> Effects => _effects;
    public CasteableData CasteableData => _casteableData;
    public SpellCasterManager SpellCaster => _spellCaster;
    public CasteableCooldownHandler CooldownHandler => _cooldownHandler;
    public AbilityRangeHandler RangeHandler => _rangeHandler;
    public ChampionController Owner => _spellCaster.ChampionController;
    public virtual PreCasteableIndicatorManager IndicatorManager => _indicatorManager;
    public ChannelBeforeCast ChannelBeforeCast => _channelBeforeCast;
    public bool IsOnCooldown => _cooldownHandler.IsOnCooldown();
    public bool CanRecast => _canRecast;
    public virtual float ActiveEffectRemainingTime => 0f;
    public virtual float ActiveEffectDuration => 0f;
    public virtual bool CanBeCast => true;

    public event Delegates.VoidVoidDelegate OnAbilityCastEvent;
    public event Delegates.VoidVoidDelegate OnAbilityHitEvent;
    public event Delegates.VoidActorDelegate OnAbilityActorHitEvent;
    public event Delegates.VoidVoidDelegate OnAbilityMissedEvent;
    public event Delegates.VoidTDelegate<Sprite> OnCasteableDataChanged;
    public event Delegates.VoidVoidDelegate OnRecast;
    public event Delegates.VoidVoidDelegate OnEnableRecast;
    public event Delegates.VoidVoidDelegate OnDisableRecast;
    public event Delegates.VoidTDelegate<CastOutcome> OnExecutionFinished;

    protected virtual void Awake()
    {
        _spellCaster = GetComponentInParent<SpellCasterManager>();
        _indicatorManager = GetComponent<PreCasteableIndicatorManager>();
        _channelBeforeCast = GetComponent<ChannelBeforeCast>();

        _rangeHandler = CreateRangeHandler();

        if (!_indicatorManager)
        {
            // Added when missing so that Start can always call InstantiateIndicator on it.
            _indicatorManager = gameObject.AddComponent<PreCasteableIndicatorManager>();
        }

        if (!_spellCaster)
        {
            Debug.LogError(">>>Ability couldn't find spell caster.");
        }

        InstantiateCooldownHandler();
        // Wired in Awake so the range handler is ready when Start sizes the indicators.
        _rangeHandler.SetCasteable(this);
        ReadAbilityEffects();
    }

    protected virtual AbilityRangeHandler CreateRangeHandler() => new AbilityRangeHandler();

    protected virtual void Start()
    {
        // The indicator has to exist before InitializeAbilityIndicators sizes it.
        _indicatorManager.InstantiateIndicator(this);
        InitializeAbilityIndicators();

        if (_channelBeforeCast != null)
        {
            _channelBeforeCast.Initialize(this);
        }

        CasteableInputHandler.SetCasteable(this);
        _canHitMoreThanOnceOnEachCast = true;
    }

    public virtual void SetCasteableData(CasteableData casteableData)
    {
        // Only raises the sprite-changed event; _casteableData itself is not replaced here.
        OnCasteableDataChanged?.Invoke(casteableData.abilitySprite);
    }

    public void CloneSOData() => _casteableData = _casteableData.Clone() as CasteableData;

    public void InheritEffects(List<IEffect> effects)
    {
        // Takes the effects only when it has none, so a second call, or effects read in Awake, are
        // never added to.
        if (_effects.Count > 0)
        {
            return;
        }

        _effects.AddRange(effects);
    }

    public void SetAbilityRange(float range) => _casteableRange = range;
    public void SetAbilityWidth(float width) => _casteableWidth = width;

    public abstract void InitializeAbilityIndicators(float extraRange = 0);
    public abstract void UpdateAbilityIndicators();

    public virtual void StartChanneling()
    {
        _spellCaster.InputController?.StartIndicating(this);
        // The channel properties come from the channel data's move flag and maximum time.
        // Indicating starts only when an input controller exists.
        _spellCaster.ChampionController.ToChannelAbility(new ChannelingProperties(_channelBeforeCast.ChannelData.canMoveWhileChanneling, _channelBeforeCast.ChannelData.maxChannelTime), this, _channelBeforeCast.ChannelData);
        UpdateAbilityIndicators();
    }

    void InstantiateCooldownHandler()
    {
        _cooldownHandler = gameObject.AddComponent<CasteableCooldownHandler>();
        _cooldownHandler.SetCasteable(this);
    }

    void ReadAbilityEffects()
    {
        _effects = GetComponents<IEffect>().ToList();
    }

    public virtual void StartCasting(CastData castData)
    {
        _casteableData.castingData.CastSoundEffect.PlayEffect(_spellCaster.ChampionController);

        // BEFORE_CAST cooldowns start when the cast begins. AFTER_CAST cooldowns start after Execute
        // in Cast.
        if (_casteableData.cooldownStartType == CooldownStartType.BEFORE_CAST)
        {
            SetOnCooldown();
        }
    }

    public virtual void Cast(CastData castingData)
    {
        // Cleared before Execute so that hits reported during this cast count afresh.
        _alreadyHitOnThisCast = false;
        Execute(castingData);

        if (_casteableData.cooldownStartType == CooldownStartType.AFTER_CAST)
        {
            SetOnCooldown();
        }

        // Raised after Execute and any AFTER_CAST cooldown, so listeners see the cooldown already
        // running.
        OnAbilityCastEvent?.Invoke();
    }

    public abstract void Execute(CastData castData);

    public void SetOnCooldown() => _cooldownHandler.SetOnCooldown();
    public virtual void CastStarted() { }
    public virtual void CastEnded() { }
    public virtual void StartEffect() { }
    public virtual void DashFinished() { }
    public virtual void CasteableInterrupt() { }

    protected void NotifyExecutionFinished(CastOutcome outcome)
    {
        OnExecutionFinished?.Invoke(outcome);
    }

    public virtual void CancelExecution() { }

    public virtual void TriggerOnHitEvent()
    {
        // A repeat hit within one cast is dropped only when repeat hits are disallowed.
        if (_alreadyHitOnThisCast && !_canHitMoreThanOnceOnEachCast)
        {
            return;
        }

        _alreadyHitOnThisCast = true;
        OnAbilityHitEvent?.Invoke();
    }

    public void TriggerOnActorHitEvent(Actor actor) => OnAbilityActorHitEvent?.Invoke(actor);
    public void TriggerOnMissEvent() => OnAbilityMissedEvent?.Invoke();

    public void AddCallBackOnCastAbility(Delegates.VoidVoidDelegate function) => OnAbilityCastEvent += function;
    public void RemoveCallbackOnCastAbility(Delegates.VoidVoidDelegate function) => OnAbilityCastEvent -= function;
    public void AddCallbackOnHitAbility(Delegates.VoidVoidDelegate function) => OnAbilityHitEvent += function;
    public void AddCallbackOnMissedAbility(Delegates.VoidVoidDelegate function) => OnAbilityMissedEvent += function;

    public virtual void Recast()
    {
        OnRecast?.Invoke();
        DisableRecast();
    }

    public virtual void EnableRecast()
    {
        OnEnableRecast?.Invoke();
        _canRecast = true;
    }

    public virtual void DisableRecast()
    {
        OnDisableRecast?.Invoke();
        _canRecast = false;
    }

    public void ApplyDamageSource(Actor owner, Actor target)
    {
        // Uses the same gate as TriggerOnHitEvent but does not set the flag itself. Each target
        // receives its own new list of the current Effects.
        if (_alreadyHitOnThisCast && !_canHitMoreThanOnceOnEachCast)
        {
            return;
        }

        target.ReceiveAbility(owner, new List<IEffect>(Effects));
    }

    public virtual float GetCastTime() => _casteableData.castingData.castTime;
    public virtual float GetCooldown() => _casteableData.coolDown;

    /// <summary>
    /// A direct cast, so it throws InvalidCastException when the data is not a SpellDataSO.
    /// </summary>
    public SpellType GetSpellType() => ((SpellDataSO)_casteableData).spellType;
}
