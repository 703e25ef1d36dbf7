/*
 * Runs one attack at a time as a timer. StartAttack records wind-up and duration from the owner,
 * and LateUpdate advances the clock, calling ExecuteAttack once the wind-up is reached and
 * FinishAttack once the duration elapses. InterruptAttack ends the attack early and reports
 * whether it was cut during the wind-up (Cancelled) or after the hit (Optimized). A separate
 * counter accumulates idle time between attacks, which is snapshotted into TimeSinceLastAttack at
 * each start and carried into the AttackOptimizationData events. SetOwner must run before any
 * attack, because the owner supplies the timings and spawns the attack.
 */
using UnityEngine;

public class AttackHandler : MonoBehaviour
{
    public Delegates.VoidVoidDelegate OnStartedAttack;
    public Delegates.VoidVoidDelegate OnFinishedAttack;
    public Delegates.VoidVoidDelegate OnCancelledAttack;
    public Delegates.VoidVoidDelegate OnOptimizedAttack;
    public Delegates.VoidVoidDelegate OnExecutedAttack;
    public Delegates.VoidActorDelegate OnExecutedAttackTarget;
    public Delegates.VoidAttackOptimizationDataDelegate OnAttackInterruptedData;
    public Delegates.VoidAttackOptimizationDataDelegate OnAttackFinishedData;
    
    private Actor _owner;
    private Animator _ownerAnimator;
    private bool _isAttacking;
    private float _currentAttackTime;
    /// <summary>
    /// Snapshot of idle time taken when the current attack started. The live counter is
    /// _currentTimeSinceLastAttack.
    /// </summary>
    public float TimeSinceLastAttack;
    private float _currentTimeSinceLastAttack;
    private float _currentWindUpTime;
    private float _currentAttackDuration;
    private bool _attackExecuted;
    private Actor _attackTarget;

    private enum AttackState
    {
        WindUp,
        Execute,
        WrapUp
    }

    /// <summary>
    /// Also true before any attack, since both times start at 0.
    /// </summary>
    private bool attackCooldownEnded => _currentAttackTime >= _currentAttackDuration;

    public void SetOwner(Actor owner)
    {
        _owner = owner;
        _ownerAnimator = GetComponentInChildren<Animator>();
    }

    //Update and Late Update are used to keep current time on the actions being executed up to date 

    private void Update()
    {
        // Idle time accrues only when no attack is running and the cooldown is over, so it
        // measures time spent ready to attack but not attacking.
        if (!IsAttacking() && attackCooldownEnded)
        {
            _currentTimeSinceLastAttack += Time.deltaTime;
        }
    }

    private void LateUpdate()
    {
        // The clock keeps running after the attack ends, so AttackOnCooldown turns false once the
        // clock passes the duration.
        _currentAttackTime += Time.deltaTime;

        if (IsAttacking())
        {
            // _attackExecuted makes the hit fire only once. If a single frame crosses both
            // thresholds, execute still runs before finish.
            if (!_attackExecuted && _currentAttackTime >= _currentWindUpTime)
            {
                ExecuteAttack();
            }

            if (attackCooldownEnded)
            {
                FinishAttack();
            }
        }
    }

    //Public methods for state management
    public void StartAttack(Actor target)
    {
        // A new attack is refused until the previous duration has elapsed, including after an
        // interruption that left the timers in place.
        if (AttackOnCooldown())
        {
            Debug.Log($">>>AttackHandler({_currentAttackTime}) | ({Time.frameCount}): Can't Attack. Is On cooldown.");
            return;
        }

        _isAttacking = true;
        _currentWindUpTime = _owner.GetWindUpTime();
        _currentAttackDuration = _owner.GetAttackDuration();
        _currentAttackTime = 0f;
        _attackExecuted = false;
        _attackTarget = target;

        // Distance is measured once at the start and handed to the animator rules for
        // distance-driven commands.
        float targetDistance = Vector3.Distance(_owner.transform.position, _attackTarget.transform.position);
        _owner.AnimatorController?.OnAttackStarted(new AttackAnimationContext(_attackTarget, targetDistance));

        OnStartedAttack?.Invoke();

        TimeSinceLastAttack = _currentTimeSinceLastAttack;
    }

    public void InterruptAttack()
    {
        if (!IsAttacking())
        {
            return;
        }

        // Animation and events run while _isAttacking is still true, and the flag is cleared last.
        HandleInterruptionAnimation();
        FireInterruptionEvents();

        _isAttacking = false;
    }

    public void ResetTimeLostCounter()
    {
        _currentTimeSinceLastAttack = 0f;
    }

    public void ResetAttackCooldown()
    {
        // Jumping the clock to the duration ends the cooldown immediately.
        _currentAttackTime = _currentAttackDuration;
    }

    //Attack state check method
    public bool IsAttacking()
    {
        return _isAttacking;
    }

    public bool IsAttacking(Actor actor)
    {
        return _isAttacking && _attackTarget == actor;
    }

    public bool AttackOnCooldown()
    {
        return _currentAttackTime < _currentAttackDuration;
    }

    public float GetCurrentAttackTime()
    {
        return _currentAttackTime;
    }

    public float GetCurrentAttackDuration()
    {
        return _currentAttackDuration;
    }

    public float GetWindUpPercentage()
    {
        return _owner.GetWindUpPercentage();
    }

    private void ExecuteAttack()
    {
        _attackExecuted = true;

        _owner.SpawnAttack();
        
        OnExecutedAttack?.Invoke();
        OnExecutedAttackTarget?.Invoke(_attackTarget);

        // The idle counter restarts at the hit, not at the start of the attack.
        _currentTimeSinceLastAttack = 0f;
    }

    private void FinishAttack()
    {
        _isAttacking = false;
        
        OnFinishedAttack?.Invoke();
        OnAttackFinishedData?.Invoke(new AttackOptimizationData(AttackOptimizationData.AttackOptimizationResult.Optimized,
            _currentAttackDuration, _currentWindUpTime, _currentAttackTime, TimeSinceLastAttack));
    }

    private void HandleInterruptionAnimation()
    {
        if (_owner.AnimatorController == null)
        {
            return;
        }

        // No cancel animation plays when the actor is moving into a cast or channel, which raise
        // their own animations, or when it is returning to None after the hit has already landed.
        if (_owner.GetUpcomingState() == ActorStates.Casting
            || _owner.GetUpcomingState() == ActorStates.Channeling
            || (_owner.GetUpcomingState() == ActorStates.None && _attackExecuted))
        {
            return;
        }

        _owner.AnimatorController.OnAttackCancelled();
    }

    private void ResetAttackTimers()
    {
        _currentAttackDuration = 0f;
        _currentAttackTime = 0f;
    }

    private void FireInterruptionEvents()
    {
        // An interruption during the wind-up is reported as Cancelled, and the timers are zeroed
        // so a new attack can start at once. Example: wind-up 0.3, interrupted at 0.2.
        if (_currentAttackTime < _currentWindUpTime)
        {
            OnCancelledAttack?.Invoke();
            OnAttackInterruptedData?.Invoke(new AttackOptimizationData(
                AttackOptimizationData.AttackOptimizationResult.Cancelled, _currentAttackDuration,
                _currentWindUpTime, _currentAttackTime, TimeSinceLastAttack));
            ResetAttackTimers();
        }
        else if (_currentAttackTime >= _currentWindUpTime && _currentAttackTime < _currentAttackDuration)
        {
            OnOptimizedAttack?.Invoke();
            OnAttackInterruptedData?.Invoke(new AttackOptimizationData(
                AttackOptimizationData.AttackOptimizationResult.Optimized,
                _currentAttackDuration, _currentWindUpTime, _currentAttackTime, TimeSinceLastAttack));
        }
    }
}
