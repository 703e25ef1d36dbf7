/*
 * Conditional that lets one tick through and then blocks until the cooldown has passed, on scaled
 * or unscaled time.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("Returns Success once, then Failure until the cooldown expires.")]
public class CooldownGate : Conditional
{
    public SharedFloat cooldown = 1f;
    public SharedBool useUnscaledTime = false;

    /// <summary>
    /// NegativeInfinity makes the very first check succeed whatever the clock reads.
    /// </summary>
    float nextAllowedTime = float.NegativeInfinity;

    float Now => useUnscaledTime.Value ? Time.unscaledTime : Time.time;

    public override TaskStatus OnUpdate()
    {
        if (Now >= nextAllowedTime)
        {
            // With cooldown 1.5 and Now = 10, the gate opens again at 11.5: 11.0 fails and 11.5
            // succeeds. A negative cooldown is clamped to 0, so every tick succeeds.
            nextAllowedTime = Now + Mathf.Max(0f, cooldown.Value);
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }

    public override void OnReset()
    {
        cooldown = 1f;
        useUnscaledTime = false;
        // Clearing the next allowed time lets the gate succeed on its next check again.
        nextAllowedTime = float.NegativeInfinity;
    }

}
