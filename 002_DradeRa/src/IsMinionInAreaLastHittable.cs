/*
 * Picks an enemy minion to last-hit. It fails early while the champion's attacking state cannot
 * attack yet, then gathers enemy minions within RangeToCheck. For each one it predicts health at
 * the moment an attack would land, subtracting damage from ally minions currently attacking that
 * minion. It then walks the minions from lowest predicted health and outputs the first one this
 * champion's damage can kill within a safety margin, writing both the actor and its GameObject.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IsMinionInAreaLastHittable : Conditional
{
    public SharedChampionController SelfController;
    public SharedFloat RangeToCheck;
    
    [Header("Minion Data")] 
    public SharedMinionControllerList EnemyMinions;
    public SharedMinionControllerList AllyMinions;

    [Header("Projectile Settings")] 
    public SharedFloat ProjectileSpeed = 1200f;
    public SharedFloat WindupTime = 0.25f;       

    [Header("Last Hit Thresholds")]
    public SharedFloat SafetyBuffer = 0.15f;

    // Output
    [Header("Output")]
    public SharedActor LastHittableMinion;
    public SharedGameObject LastHittableGameObject;
    
    public override TaskStatus OnUpdate()
    {
        var attackState = SelfController.Value.GetAState() as StateAttacking;
        // A champion in a non-attacking state is not blocked; only an attacking state that reports
        // it cannot attack fails the task.
        if (attackState != null && !attackState.CanAttack())
            return TaskStatus.Failure;

        var minionsInRange = GetMinionsInRange();
        if (minionsInRange.Count == 0) return TaskStatus.Failure;

        // Sorting by predicted health means the minion closest to dying is tried first.
        var sorted = minionsInRange
                     .Select(m => new
                                     {
                                         Minion = m, PredictedHealth = PredictHealthAtImpact(m),
                                     })
                     .OrderBy(x => x.PredictedHealth)
                     .ToList();
        
        var ourDamage = SelfController.Value.GetAttackDamage();
            
        foreach (var entry in sorted)
        {
            if (IsLastHittable(entry.Minion, entry.PredictedHealth, ourDamage))
            {
                LastHittableMinion.Value = entry.Minion;
                LastHittableGameObject.Value = entry.Minion.gameObject;
                return TaskStatus.Success;
            }
        }
        
        return TaskStatus.Failure;
    }

    private List<MinionController> GetMinionsInRange()
    {
        var result = new List<MinionController>();
        // Distances are measured from this task's own transform, not from SelfController's.
        Vector3 pos = transform.position;
        // Comparing squared distances avoids a square root per minion; a range of 5 compares
        // against 25.
        float sqrR  = RangeToCheck.Value * RangeToCheck.Value;

        foreach (var m in EnemyMinions.Value)
            if (m != null && (m.transform.position - pos).sqrMagnitude <= sqrR)
                result.Add(m);

        return result;
    }
    
    private float PredictHealthAtImpact(MinionController minion)
    {
        float d          = Vector3.Distance(transform.position, minion.transform.position);
        float travelTime = d / ProjectileSpeed.Value;
        // Example: distance 600, speed 1200 and windup 0.25 give T = 0.25 + 0.5 = 0.75 seconds.
        float T          = WindupTime.Value + travelTime;

        int currentHealth = minion.GetHealth();
        float incoming    = CalculateIncomingDamage(minion, T);

        // Clamped at 0, so a minion expected to die before impact gets a predicted health of 0.
        return Mathf.Max(0f, currentHealth - incoming);
    }
    
    private float CalculateIncomingDamage(MinionController targetMinion, float timeWindow)
    {
        float total = 0f;

        if (AllyMinions?.Value == null) return total;

        foreach (var ally in AllyMinions.Value)
        {
            if (ally == null) continue;
            if (!IsTargeting(ally, targetMinion)) continue;

            float dmg           = ally.GetAttackDamage();
            float attacksPerSec = ally.GetAttackSpeed();
            // Hits can be fractional: an attack speed of 0.8 over 0.75 seconds counts 0.6 attacks,
            // so damage is prorated rather than counted in whole swings.
            float hits          = timeWindow * attacksPerSec;

            total += dmg * hits;
        }

        return total;
    }

    private bool IsTargeting(MinionController attacker, MinionController target)
    {
        // Only an ally in an attacking state whose target is this exact minion adds damage.
        if (attacker.GetAState() is StateAttacking st)
        {
            var t = st.GetTarget();
            return t != null && t == target;
        }

        return false;
    }

    private bool IsLastHittable(MinionController minion, float predictedHealth, int ourDamage)
    {
        // Rejects a minion whose predicted health exceeds our attack damage.
        if (ourDamage < predictedHealth)
            return false;

        // The buffer scales with max health; for example, 400 max health with SafetyBuffer 0.15
        // gives 60.
        float buffer = minion.GetMaxHealth() * SafetyBuffer.Value;
        return predictedHealth <= (ourDamage + buffer);
    }
}
