using UnityEngine;

/// <summary>
/// The plain animator controller an actor gets when none of its children brings one: it cross-fades
/// to the states named in its ActorDataSO.AnimationsData (Idle, Walk, Attack, Death) at their speed
/// and transition time, fires the ability keys as triggers and keeps the state parameters through
/// ActorAnimatorParameters.
/// </summary>
public class ActorAnimatorController : IActorAnimatorController
{
    private const string IDLE = "Idle";
    private const string WALK = "Walk";
    private const string ATTACK = "Attack";
    private const string DEATH = "Death";

    private Animator _animator;
    private Actor _owner;
    private ActorAnimatorParameters _parameters;
    private ActorMovementStates _movementState = ActorMovementStates.Idle;

    public Animator Animator => _animator;

    public void Initialize(Animator animator, Actor owner)
    {
        _animator = animator;
        _owner = owner;
        _parameters = new ActorAnimatorParameters(animator, owner);
    }

    public void Tick() => _parameters?.Tick();

    public void Dispose() => _parameters?.Dispose();

    public void OnMovementStateChanged(ActorMovementStates state)
    {
        _movementState = state;
        _parameters?.SetMovementState(state);
        PlayMovement();
    }

    /// <summary>
    /// Leaving an action for no action returns to the movement animation; attacks, casts,
    /// channels and death play their own.
    /// </summary>
    public void OnActorStateChanged(ActorStates state)
    {
        _parameters?.SetActorState(state);
        if (state == ActorStates.None)
        {
            PlayMovement();
        }
    }

    public void OnAttackStarted(in AttackAnimationContext context)
    {
        _parameters?.SetActorState(ActorStates.Attacking);
        Play(ATTACK);
    }

    public void OnAttackCancelled() => PlayMovement();

    public void OnCastStarted(string animationKey)
    {
        _parameters?.SetActorState(ActorStates.Casting);
        TriggerParameter(animationKey);
    }

    public void OnAbilityStageStarted(string animationKey) => TriggerParameter(animationKey);

    public void OnChannelStarted(string animationKey)
    {
        _parameters?.SetActorState(ActorStates.Channeling);
        TriggerParameter(animationKey);
    }

    public void OnDeath()
    {
        _parameters?.SetActorState(ActorStates.Dead);
        Play(DEATH);
    }

    public void SetFloatParameter(string id, float value) => _animator?.SetFloat(id, value);
    public void SetBoolParameter(string id, bool value) => _animator?.SetBool(id, value);

    public void TriggerParameter(string id)
    {
        if (_animator && !string.IsNullOrEmpty(id))
        {
            _animator.SetTrigger(id);
        }
    }

    public void ChangeSpeed(float speed)
    {
        if (_animator)
        {
            _animator.speed = speed;
        }
    }

    private void PlayMovement()
    {
        // A dead actor keeps its death animation (a stop or idle call after it died) until it is revived.
        if (_owner && _owner.GetState() == ActorStates.Dead) return;
        Play(_movementState == ActorMovementStates.Idle ? IDLE : WALK);
    }

    /// <summary>
    /// Cross-fades to the state listed under the name in the actor's animation data; a name the
    /// data does not list is not played.
    /// </summary>
    private void Play(string animationName)
    {
        if (!_animator || !_owner || !_owner.ActorDataSo)
        {
            return;
        }

        foreach (AnimationData data in _owner.ActorDataSo.AnimationsData)
        {
            if (data.animationStateName == animationName)
            {
                _animator.speed = data.speed;
                _animator.CrossFade(data.animationStateName, data.transitionSpeed);
                return;
            }
        }
    }
}
