/*
 * Gameplay callbacks from an actor are mapped to an AnimationEventType. Run then looks up that
 * event's command list in the rules asset and executes each command with a context that carries
 * the animator, the owner, attack data and an optional animation key. Tick refreshes the parameter
 * helper and then runs the asset's per-frame commands, reusing the last attack context stored by
 * OnAttackStarted. Initialize must succeed first, because until then the null checks turn every
 * call into a no-op. The serializable command classes below are the entries a rules asset lists:
 * each writes one animator parameter or layer weight, or runs a nested list under a condition.
 */
using UnityEngine;

/// <summary>
/// Translates the gameplay events a champion raises into animator commands described by its
/// ActorAnimationRulesSO asset. Has no MonoBehaviour lifecycle of its own, the container that creates
/// it drives Initialize, Tick, Dispose and the event callbacks.
/// </summary>
public class ActorAnimatorRules : MonoBehaviour, IActorAnimatorController
{
    /// <summary>
    /// Supplies the per-event and per-frame command lists. It may be left empty, in which case only
    /// _parameters drives the animator.
    /// </summary>
    [SerializeField] private ActorAnimationRulesSO _rules;
    
    private Animator _animator;
    private Actor _owner;
    private ActorAnimatorParameters _parameters;
    /// <summary>
    /// Most recent attack context, kept so that per-frame commands still see the last target and
    /// distance between attack events.
    /// </summary>
    private AttackAnimationContext _lastAttack;

    public ActorAnimationRulesSO Rules => _rules;
    public Animator Animator => _animator;

    public void Initialize(Animator animator, Actor owner)
    {
        // A missing animator returns before any field is assigned, so on a first call _parameters
        // and _animator stay null and later calls do nothing.
        if (!animator)
        {
            Debug.LogError($">>>{nameof(ActorAnimatorRules)}: Initialized with a null animator");
            return;
        }

        // A missing rules asset only warns. Initialization continues, while Run and
        // RunPerFrameCommands return early on every call.
        if (!_rules)
        {
            Debug.LogWarning($">>>{nameof(ActorAnimatorRules)}: {owner.name} has no rules asset, only its state parameters will be driven.");
        }

        _animator = animator;
        _owner = owner;
        _parameters = new ActorAnimatorParameters(animator, owner);
    }

    /// <summary>
    /// Refreshes the state driven float parameters, called once per frame from the owning update loop.
    /// </summary>
    public void Tick()
    {
        _parameters?.Tick();
        RunPerFrameCommands();
    }
    
    public void Dispose() => _parameters?.Dispose();

    public void OnMovementStateChanged(ActorMovementStates state)
    {
        _parameters?.SetMovementState(state);

        // Walking and Chasing share the walking event, and any state not listed raises
        // MovementIdle. Movement events carry no attack data, so default is passed.
        Run(state switch
        {
            ActorMovementStates.Walking => AnimationEventType.MovementWalking,
            ActorMovementStates.Chasing => AnimationEventType.MovementWalking,
            ActorMovementStates.Dashing => AnimationEventType.MovementDashing,
            _ => AnimationEventType.MovementIdle
        }, default);
    }

    public void OnActorStateChanged(ActorStates state)
    {
        _parameters?.SetActorState(state);

        // Only a return to None raises an event. Other actor states only update the parameters,
        // because attack, cast, channel and death raise their own events.
        if (state == ActorStates.None)
        {
            Run(AnimationEventType.StateNone, default);
        }
    }

    public void OnAttackStarted(in AttackAnimationContext context)
    {
        // Stored before the commands run so that per-frame commands keep this target and distance
        // until the next attack starts.
        _lastAttack = context;
        // The Attacking state is applied before the AttackStarted commands execute.
        _parameters?.SetActorState(ActorStates.Attacking);
        Run(AnimationEventType.AttackStarted, context);
    }

    public void OnAttackCancelled()
    {
        Run(AnimationEventType.AttackCancelled, default);
    }

    public void OnCastStarted(string animationKey)
    {
        _parameters?.SetActorState(ActorStates.Casting);
        // The key lets one shared command, such as TriggerAnimationKey, fire a different trigger
        // per ability.
        Run(AnimationEventType.SpellCast, default, animationKey);
    }

    public void OnAbilityStageStarted(string animationKey)
    {
        // Stage events change no actor state. They only run commands carrying the stage's key.
        Run(AnimationEventType.SpellCastStage, default, animationKey);
    }

    public void OnChannelStarted(string animationKey)
    {
        _parameters?.SetActorState(ActorStates.Channeling);
        Run(AnimationEventType.SpellChannel, default, animationKey);
    }
    
    public void OnDeath()
    {
        _parameters?.SetActorState(ActorStates.Dead);
        Run(AnimationEventType.Death, default);
    }

    /// <summary>
    /// These direct writes bypass the rules asset and its command lists entirely.
    /// </summary>
    public void SetFloatParameter(string id, float value) => _animator?.SetFloat(id, value);
    public void SetBoolParameter(string id, bool value) => _animator?.SetBool(id, value);
    public void TriggerParameter(string id) => _animator?.SetTrigger(id);

    /// <summary>
    /// Animator.speed scales playback of the whole animator: 1 is normal speed and 0 freezes it.
    /// </summary>
    public void ChangeSpeed(float speed)
    {
        if (_animator)
        {
            _animator.speed = speed;
        }
    }

    private void RunPerFrameCommands()
    {
        if (!_rules || !_animator)
        {
            return;
        }

        // Per-frame commands get the stored last attack and no animation key, so
        // TriggerAnimationKey does nothing in this list.
        AnimatorCommandContext context = new(_animator, _owner, in _lastAttack, null);
        var commands = _rules.PerFrameCommands;
        
        for (int i = 0; i < commands.Count; i++)
        {
            // Null entries, such as empty inspector slots, are skipped instead of throwing.
            commands[i]?.Execute(in context);
        }
    }

    private void Run(AnimationEventType animationEvent, in AttackAnimationContext attack, string animationKey = null)
    {
        if (!_rules || !_animator)
        {
            return;
        }

        var commands = _rules.GetCommands(animationEvent);

        // An event with no configured commands is a no-op rather than an error.
        if (commands == null)
        {
            return;
        }

        // A fresh context is built for each event, so commands receive this call's attack data and
        // key instead of _lastAttack.
        AnimatorCommandContext context = new(_animator, _owner, in attack, animationKey);

        for (int i = 0; i < commands.Count; i++)
        {
            commands[i]?.Execute(in context);
        }
    }
}

[System.Serializable]
public class SetAnimatorTrigger : IAnimatorCommand
{
    [SerializeField] private string _parameter;
    
    /// <summary>
    /// ReferencedParameter reports the parameter a command writes. Commands without a fixed
    /// parameter return null.
    /// </summary>
    public string ReferencedParameter => _parameter;
    public void Execute(in AnimatorCommandContext context) => context.Animator.SetTrigger(_parameter);
}

[System.Serializable]
public class ResetAnimatorTrigger : IAnimatorCommand
{
    [SerializeField] private string _parameter;
    public string ReferencedParameter => _parameter;
    public void Execute(in AnimatorCommandContext context) => context.Animator.ResetTrigger(_parameter);
}

[System.Serializable]
public class SetAnimatorBool : IAnimatorCommand
{
    [SerializeField] private string _parameter;
    [SerializeField] private bool _value;

    public string ReferencedParameter => _parameter;
    public void Execute(in AnimatorCommandContext context) => context.Animator.SetBool(_parameter, _value);
}

[System.Serializable]
public class SetAnimatorInt : IAnimatorCommand
{
    [SerializeField] private string _parameter;
    [SerializeField] private int _value;

    public string ReferencedParameter => _parameter;
    public void Execute(in AnimatorCommandContext context) => context.Animator.SetInteger(_parameter, _value);
}

[System.Serializable]
public class SetAnimatorFloat : IAnimatorCommand
{
    [SerializeField] private string _parameter;
    [SerializeField] private float _value;

    public string ReferencedParameter => _parameter;
    public void Execute(in AnimatorCommandContext context) => context.Animator.SetFloat(_parameter, _value);
}

[System.Serializable]
public class RunIfCondition : IAnimatorCommand, ICompositeAnimatorCommand
{
    [SerializeReference, SubclassSelector] private IActorCondition _condition;
    [Tooltip("Run the commands while the condition is false instead.")]
    [SerializeField] private bool _invert;

    [SerializeReference, SubclassSelector]
    private System.Collections.Generic.List<IAnimatorCommand> _commands = new();
    
    /// <summary>
    /// Composite commands expose their children through Commands instead of a parameter of their
    /// own.
    /// </summary>
    public string ReferencedParameter => null;
    public System.Collections.Generic.IReadOnlyList<IAnimatorCommand> Commands => _commands;

    public void Execute(in AnimatorCommandContext context)
    {
        // Skips when no condition is set or when the result equals _invert. With _invert false the
        // list runs only when the condition is true, and with _invert true only when it is false.
        if (_condition == null || _condition.Evaluate(context.Owner) == _invert)
        {
            return;
        }

        for (int i = 0; i < _commands.Count; i++)
        {
            _commands[i]?.Execute(in context);
        }
    }
}

[System.Serializable]
public class IncrementAnimatorInt : IAnimatorCommand
{
    /// <summary>
    /// A _wrapAt of zero or below disables wrapping.
    /// </summary>
    private const int NO_WRAP = 0;

    [SerializeField] private string _parameter;
    [SerializeField]
    [Tooltip("Value the counter wraps back to zero at. Zero keeps it counting up forever.")]
    private int _wrapAt = 2;
    
    public string ReferencedParameter => _parameter;

    public void Execute(in AnimatorCommandContext context)
    {
        int next = context.Animator.GetInteger(_parameter) + 1;
        // With _wrapAt 2 the counter goes 0, 1, 0, 1: a stored 1 becomes 2 % 2 = 0. With wrapping
        // off it keeps counting up.
        context.Animator.SetInteger(_parameter, _wrapAt > NO_WRAP ? next % _wrapAt : next);
    }
}

/// <summary>
/// Fires the trigger whose name is the animation key of the event that raised it, for example the
/// cast key carried on the cast its OnCastStart is signalled against.
/// </summary>
[System.Serializable]
public class TriggerAnimationKey : IAnimatorCommand
{
    public string ReferencedParameter => null;

    public void Execute(in AnimatorCommandContext context)
    {
        // Events without a key, such as attacks and per-frame runs, leave the animator untouched.
        if (!string.IsNullOrEmpty(context.AnimationKey))
        {
            context.Animator.SetTrigger(context.AnimationKey);
        }
    }
}

[System.Serializable]
public class SetAnimatorFloatFromAttackDistance : IAnimatorCommand
{
    [SerializeField] private string _parameter;

    public string ReferencedParameter => _parameter;
    /// <summary>
    /// Reads the distance captured when the attack started. On events that pass default, this
    /// writes 0.
    /// </summary>
    public void Execute(in AnimatorCommandContext context) => context.Animator.SetFloat(_parameter, context.Attack.TargetDistance);
}

[System.Serializable]
public class SetAnimatorBoolFromCondition : IAnimatorCommand
{
    [SerializeField] private string _parameter;
    [SerializeReference, SubclassSelector] private IActorCondition _condition;
    
    public string ReferencedParameter => _parameter;

    public void Execute(in AnimatorCommandContext context)
    {
        // With no condition assigned, the bool keeps its previous value.
        if (_condition != null)
        {
            context.Animator.SetBool(_parameter, _condition.Evaluate(context.Owner));
        }
    }
}

[System.Serializable]
public class SetAnimatorFloatFromSource : IAnimatorCommand
{
    [SerializeField] private string _parameter;
    [SerializeReference, SubclassSelector] private IActorFloatSource _source;

    public string ReferencedParameter => _parameter;

    public void Execute(in AnimatorCommandContext context)
    {
        // With no source assigned, the float keeps its previous value.
        if (_source != null)
        {
            context.Animator.SetFloat(_parameter, _source.Evaluate(in context));
        }
    }
}

/// <summary>
/// Drives the weight of one of the animator's layers from a condition, used to swap a layer's clips
/// when a state of the champion changes.
/// </summary>
[System.Serializable]
public class SetAnimatorLayerWeightFromCondition : IAnimatorCommand
{
    private const int NO_LAYER = -1;

    [SerializeField] private string _layer;
    [SerializeReference, SubclassSelector] private IActorCondition _condition;

    /// <summary>
    /// The cached index is stored together with the controller it was resolved against, so the
    /// lookup reruns only when the animator's controller changes.
    /// </summary>
    private int _layerIndex = NO_LAYER;
    private RuntimeAnimatorController _probedController;
    
    public string ReferencedParameter => null;

    public void Execute(in AnimatorCommandContext context)
    {
        if (_condition == null)
        {
            return;
        }

        int index = ResolveLayerIndex(context.Animator);

        if (index != NO_LAYER)
        {
            // The weight is all or nothing: 1 while the condition holds, 0 otherwise.
            context.Animator.SetLayerWeight(index, _condition.Evaluate(context.Owner) ? 1f : 0f);
        }
    }

    private int ResolveLayerIndex(Animator animator)
    {
        // The cache starts with a null controller. An animator without a controller therefore gets
        // the initial NO_LAYER back without a lookup.
        if (animator.runtimeAnimatorController == _probedController)
        {
            return _layerIndex;
        }

        _probedController = animator.runtimeAnimatorController;
        _layerIndex = animator.GetLayerIndex(_layer);

        // A failed index is cached as well, so a missing layer is logged once per controller
        // rather than every frame.
        if (_layerIndex == NO_LAYER)
        {
            Debug.LogError($">>>{nameof(SetAnimatorLayerWeightFromCondition)}: {animator.name} has no layer named '{_layer}', its clips will never be swapped.");
        }

        return _layerIndex;
    }
}
