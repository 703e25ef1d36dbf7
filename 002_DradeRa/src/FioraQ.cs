/*
 * A dash that, when it finishes, stabs one valid target within StabRange and halves its remaining
 * cooldown on a hit. Execute locks attacking and flashing, and DashFinished or CasteableInterrupt
 * lifts both locks. Targets are picked in priority order: the nearest champion at or below 20
 * percent health, then the nearest actor within 60 percent of the range whose health is no more
 * than the base damage, then the nearest champion, then the nearest actor. With no valid target
 * the miss event fires and nothing is damaged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FioraQ : AbilityDash
{
    private const int LOW_HEALTH_PERCENTAGE = 20;
    private const float COOLDOWN_PERCENTAGE_TO_REDUCE_ON_HIT = 0.5f;
    private const float CLOSE_RANGE_PERCENTAGE = 0.6f;
    private const float CIRCULAR_INDICATOR_WIDTH = 10.8f;

    /// <summary>
    /// Set in Execute from baseDamage and read by the close-range check in DashFinished, so Execute
    /// must run first.
    /// </summary>
    private int totalDamage;
    private FioraQDataSO _dataSO => _casteableData as FioraQDataSO;
    protected override void Awake()
    {
        base.Awake();
        OnAbilityHitEvent += RefreshCooldown;
    }

    public override void InitializeAbilityIndicators(float extraRange = 0)
    {
        base.InitializeAbilityIndicators(extraRange);
        // The indicator is 10.8 wide and MaxDashDistance long.
        _indicatorManager.SetStaticIndicatorsSize(new IndicatorSize(CIRCULAR_INDICATOR_WIDTH, _dataSO.MaxDashDistance), this);
    }

    public override void Execute(CastData castData)
    {
        base.Execute(castData);
        totalDamage = _dataSO.baseDamage;

        Owner.StatesLockout.AddLockedState(ActorStates.Attacking);
        Owner.StatesLockout.CanFlash = false;
    }

    public override void DashFinished()
    {
        Owner.StatesLockout.RemoveLockedState(ActorStates.Attacking);
        Owner.StatesLockout.CanFlash = true;

        // The search is centred on this component's position, while the distance ordering below is
        // measured from the owner.
        Collider[] actorsInRange = Physics.OverlapSphere(transform.position, _dataSO.StabRange).Where(x =>
         (Vector3.Distance(x.transform.position, transform.position) <= _dataSO.StabRange)).ToArray();
        List<Actor> actors = new List<Actor>();
        foreach (Collider potentialActors in actorsInRange)
        {
            Actor potentialActor =
               potentialActors.TryGetComponent(out Actor targetActor) ? targetActor : null;

            if (potentialActor && TargetValidation.IsValidTarget(Owner.Team, CasteableData.targetingData, potentialActor))
            {
                actors.Add(potentialActor);
            }
        }
        // On a miss the locks have already been lifted, so the owner can attack again.
        if (actors.Count <= 0)
        {
            TriggerOnMissEvent();
            return;
        }

        // Each fallback runs only if the previous pick found nothing.
        Actor currentTarget = GetClosestChampionWithLowHealth(actors);
        if (currentTarget == null)
        {
            currentTarget = GetClosestActorAtCloseRangeBelowDamage(actors);
        }
        if (currentTarget == null)
        {
            currentTarget = GetClosestChampion(actors);
        }
        if (currentTarget == null)
        {
            currentTarget = GetClosestActor(actors);
        }

        ApplyDamageSource(_spellCaster.ChampionController, currentTarget);
        // This raises OnAbilityHitEvent, which runs RefreshCooldown as subscribed in Awake.
        TriggerOnHitEvent();

        Owner.LookAtInstantly(currentTarget.transform.position);
        GameObject tempStabVFX = Instantiate(_dataSO.stabVFX, Owner.transform.position, Quaternion.identity);
        tempStabVFX.transform.LookAt(currentTarget.transform, Vector3.up);
        // The effect is flattened to a rotation about the vertical axis only.
        tempStabVFX.transform.eulerAngles = new Vector3(0, tempStabVFX.transform.eulerAngles.y, 0);
        _dataSO.hitSFX.PlayEffect(Owner);
    }
    private Actor GetClosestChampionWithLowHealth(List<Actor> actors)
    {
        Vector3 currentPosition = Owner.transform.position;
        Actor closestTarget = null;
        float distanceToCompare = float.MaxValue;

        foreach (Actor potentialTarget in actors)
        {
            // Only champions whose health percentage is at or below 20 qualify.
            if (potentialTarget.ActorDataSo.ActorType == ActorType.Champion && potentialTarget.GetCurrentHealthPercentage() <= LOW_HEALTH_PERCENTAGE)
            {
                float distanceFromTarget = Vector3.Distance(potentialTarget.transform.position, currentPosition);

                if (closestTarget == null || distanceFromTarget < distanceToCompare)
                {
                    closestTarget = potentialTarget;
                    distanceToCompare = distanceFromTarget;
                }
            }
        }

        return closestTarget;
    }

    private Actor GetClosestActorAtCloseRangeBelowDamage(List<Actor> actors)
    {
        Vector3 currentPosition = Owner.transform.position;
        Actor closestTarget = null;
        float distanceToCompare = float.MaxValue;

        foreach (Actor potentialTarget in actors)
        {
            float distanceFromTarget = Vector3.Distance(potentialTarget.transform.position, currentPosition);

            // Example: with totalDamage 90, an actor at half the range with 85 health qualifies,
            // while one with 95 health, or one at 0.7 of the range, is skipped.
            if ((distanceFromTarget > _dataSO.StabRange * CLOSE_RANGE_PERCENTAGE) || (potentialTarget.GetHealth() > totalDamage))
            {
                continue;
            }

            if (closestTarget == null || distanceFromTarget < distanceToCompare)
            {
                closestTarget = potentialTarget;
                distanceToCompare = distanceFromTarget;
            }
        }

        return closestTarget;
    }

    private Actor GetClosestChampion(List<Actor> actors)
    {
        Vector3 currentPosition = Owner.transform.position;
        Actor closestTarget = null;
        float distanceToCompare = float.MaxValue;

        foreach (Actor potentialTarget in actors)
        {
            if (potentialTarget.ActorDataSo.ActorType == ActorType.Champion)
            {
                float distanceFromTarget = Vector3.Distance(potentialTarget.transform.position, currentPosition);

                if (closestTarget == null || distanceFromTarget < distanceToCompare)
                {
                    closestTarget = potentialTarget;
                    distanceToCompare = distanceFromTarget;
                }
            }
        }

        return closestTarget;
    }
    private Actor GetClosestActor(List<Actor> actors)
    {
        Vector3 currentPosition = Owner.transform.position;
        Actor closestTarget = null;
        float distanceToCompare = float.MaxValue;

        foreach (Actor potentialTarget in actors)
        {
            float distanceFromTarget = Vector3.Distance(potentialTarget.transform.position, currentPosition);

            if (closestTarget == null || distanceFromTarget < distanceToCompare)
            {
                closestTarget = potentialTarget;
                distanceToCompare = distanceFromTarget;
            }
        }

        return closestTarget;
    }

    private void RefreshCooldown()
    {
        // Half of the remaining cooldown is passed in; for example, 3 when 6 seconds remain.
        CooldownHandler.ReduceCooldown(CooldownHandler.GetRemainingCooldown() * COOLDOWN_PERCENTAGE_TO_REDUCE_ON_HIT);
    }

    public override void CasteableInterrupt()
    {
        Owner.StatesLockout.RemoveLockedState(ActorStates.Attacking);
        Owner.StatesLockout.CanFlash = true;
    }

    protected override AbilityRangeHandler CreateRangeHandler()
    {
        return new FioraQAbilityRangeHandler();
    }
}
