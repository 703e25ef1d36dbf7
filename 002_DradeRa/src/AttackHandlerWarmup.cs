/*
 * Runs the same wind-up, hit and cooldown timing as AttackHandler, but for a warm-up player
 * sphere, with visual feedback in place of events. The range sprite turns bright green while the
 * sphere is ready and a darker tint while it is attacking. The cooldown sprite's _Arc1 sweeps from
 * 0 to 360 over the attack duration. The hit calls the target's OnClick and plays a sound.
 * SetOwnerWarmUp and SetVisuals must both be called before the first Update, because the owner and
 * renderers are used without null checks.
 */
using UnityEngine;

public class AttackHandlerWarmup : MonoBehaviour
{
    public Delegates.VoidVoidDelegate OnStartedAttack;
    public Delegates.VoidAttackOptimizationDataDelegate OnAttackInterruptedData;
    
    private PlayerSphereWarmupAttack _owner;
    private bool _isAttacking;
    private float _currentAttackTime;
    public float TimeSinceLastAttack;
    private float _currentTimeSinceLastAttack;
    private float _currentWindUpTime;
    private float _currentAttackDuration;
    private bool _attackExecuted;
    private EnemySphereKitingWarmUp _attackTarget;
    private SpriteRenderer _attackRangeRenderer;
    private SpriteRenderer _attackCooldownRenderer;
    private bool attackCooldownEnded => _currentAttackTime >= _currentAttackDuration;

    public void SetOwnerWarmUp(PlayerSphereWarmupAttack owner)
    {
        _owner = owner;
    }

    public void SetVisuals(SpriteRenderer attackRangeRenderer, SpriteRenderer attackCooldownRenderer)
    {
        _attackRangeRenderer = attackRangeRenderer;
        _attackCooldownRenderer = attackCooldownRenderer;
    }

    //Update and Late Update are used to keep current time on the actions being executed up to date 

    private void Update()
    {
        if (!IsAttacking() && attackCooldownEnded)
        {
            _currentTimeSinceLastAttack += Time.deltaTime;
            // Green is reapplied on every ready frame, which undoes the darker tint set in
            // StartAttack.
            _attackRangeRenderer.material.color = new Color(90f / 255f, 255f / 255f, 0f / 255f);
        }
    }

    private void LateUpdate()
    {
        _currentAttackTime += Time.deltaTime;
        // After the cooldown the ratio exceeds 1. Mathf.Lerp clamps it, so the arc stays at 360.
        _attackCooldownRenderer.material.SetFloat("_Arc1",
            Mathf.Lerp(0, 360, _currentAttackTime / _currentAttackDuration));
        if (IsAttacking())
        {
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
    public void StartAttack(EnemySphereKitingWarmUp target)
    {
        if (AttackOnCooldown())
        {
            return;
        }

        _isAttacking = true;
        _currentWindUpTime = _owner.GetWindUpTime();
        _currentAttackDuration = _owner.GetAttackDuration();
        _currentAttackTime = 0f;
        _attackExecuted = false;
        _attackTarget = target;
        
        // The darker tint marks the range while an attack is running.
        _attackRangeRenderer.material.color = new Color(90f / 255f, 111f / 255f, 0f / 255f);

        TimeSinceLastAttack = _currentTimeSinceLastAttack;
    }

    public void InterruptAttack()
    {
        if (!IsAttacking())
        {
            return;
        }

        FireInterruptionEvents();

        _isAttacking = false;
    }

    public void ResetTimeLostCounter()
    {
        _currentTimeSinceLastAttack = 0f;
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
     
        // As in AttackHandler, idle time restarts at the hit rather than at the start of the
        // attack.
        _currentTimeSinceLastAttack = 0f;
        _attackTarget.OnClick(KeyAction.none);
        
        AudioManager.instance.PlayEffectUp(3);
    }

    private void FinishAttack()
    {
        // Finishing only clears the flag. By this point the cooldown has already ended.
        _isAttacking = false;
    }

    private void ResetAttackTimers()
    {
        _currentAttackDuration = 0f;
        _currentAttackTime = 0f;
    }

    private void FireInterruptionEvents()
    {
        // Only an interruption during the wind-up resets the timers and allows an immediate retry.
        // After the hit, the cooldown keeps running.
        if (_currentAttackTime < _currentWindUpTime)
        {
            ResetAttackTimers();
        }
    }
}
