using System;
using UnityEngine;

/// <summary>
/// Angle between the owner's heading and the direction from the owner to its attack target, on the
/// horizontal plane, normalized to -1..1 over -180..180 degrees. Negative means the target is to the
/// owner's left, positive to its right, used by movement rules to pick a strafe animation. Zero when
/// the owner has no target.
/// </summary>
[System.Serializable]
public class MovementToTargetAngle : IActorFloatSource
{
    private const float STRAIGHT_ANGLE = 180f;
    private const float MIN_DIRECTION_SQR = 0.0001f;

    public float Evaluate(in AnimatorCommandContext context)
    {
        Actor owner = context.Owner;
        // The target from the attack context takes priority. The owner's current AttackTarget is
        // used only when that context has none, such as before any attack.
        Actor target = context.Attack.Target ? context.Attack.Target : owner.AttackTarget;

        if (!target)
        {
            return 0f;
        }

        Vector3 forward = Vector3.ProjectOnPlane(owner.transform.forward, Vector3.up);
        Vector3 direction = Vector3.ProjectOnPlane(target.transform.position - owner.transform.position, Vector3.up);

        // A target standing on the owner's position has no usable direction, so the result is 0
        // and the angle is not computed.
        if (direction.sqrMagnitude <= MIN_DIRECTION_SQR)
        {
            return 0f;
        }

        // For example, a target 90 degrees to the right gives 90 / 180 = 0.5.
        return Vector3.SignedAngle(forward, direction, Vector3.up) / STRAIGHT_ANGLE;
    }
}
