using UnityEngine;

// Leona Q "Shield of Dawn": empowers her melee basic attacks for a short window.
// The ability is the buff lifecycle: Execute applies the Shield of Dawn buff and waits
// until it runs out; IsActive is true for all of it, so the cast is refused while she
// is already empowered. The cooldown starts only once the empowerment has ended.
public class LeonaQ : BaseAbility
{
    private const string DEFAULT_ATTACK_ANIMATION_STATE = "EmpoweredAttack";

    [Tooltip("Animator state that replaces the regular attack animation while the buff is active.")]
    [SerializeField] private string _attackAnimationState = DEFAULT_ATTACK_ANIMATION_STATE;

    [Header("Shield of Dawn")]
    [SerializeField] private Buff _shieldOfDawnPrefab;

    public override void InitializeAbilityIndicators(float extraRange = 0f) {}
    public override void UpdateAbilityIndicators() {}

    // Not pressable again until the empowerment ends: the cooldown only starts then.
    public bool IsActive => _activeBuff != null;
    /// <summary>
    /// Casting again while the buff exists would stack handlers, so the cast is refused until the
    /// empowerment ends.
    /// </summary>
    public override bool CanBeCast => !IsActive;

    private Buff _activeBuff;

    public override void Execute(CastData castData)
    {
        _activeBuff = Owner.BuffManager.ApplyBuff(_shieldOfDawnPrefab, Owner.ActorDataSo.Keyname);

        // When no buff is applied there is nothing to wait for, so the cooldown starts at once.
        if (!_activeBuff)
        {
            SetOnCooldown();
            return;
        }

        // Every subscription made here is undone in ClearEmpowerment, which EndEmpowerment runs
        // when the buff expires.
        _activeBuff.OnBuffExpired += EndEmpowerment;
        Owner.OnActorDealtAttack += ResetAttackOnEnemyHit;
        Owner.SetAttackAnimationOverride(_attackAnimationState);
    }

    // Only a hit on an enemy resets the attack; hits on allies do not.
    private void ResetAttackOnEnemyHit(Actor target)
    {
        if (target && target.Team != Owner.Team)
        {
            Owner.ResetAttack();
        }
    }

    private void EndEmpowerment()
    {
        ClearEmpowerment();
        SetOnCooldown();
    }

    private void ClearEmpowerment()
    {
        if (_activeBuff)
        {
            _activeBuff.OnBuffExpired -= EndEmpowerment;
        }
        // Cleared before the owner check so IsActive turns false even when the owner is already
        // gone.
        _activeBuff = null;

        if (_spellCaster == null || Owner == null) return;
        Owner.OnActorDealtAttack -= ResetAttackOnEnemyHit;
        Owner.ClearAttackAnimationOverride();
    }

    private void OnDestroy()
    {
        // Destroyed mid-buff: remove the attack animation override.
        ClearEmpowerment();
    }
}
