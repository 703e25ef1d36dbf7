using UnityEngine;

/// <summary>
/// Brings an actor after its pathfinder, which walks ahead on the navmesh: each update moves the
/// actor toward the pathfinder at the actor's speed and turns it toward where it is going.
/// </summary>
public class ActorMovementHandler
{
    /// <summary>
    /// Turn rate in degrees per second; turning is quick but not instant.
    /// </summary>
    private const float TURN_SPEED = 1440f;

    /// <summary>
    /// Squared flat distance under which the actor has no direction to face from moving.
    /// </summary>
    private const float MIN_DIRECTION_SQR = 0.0001f;

    private readonly Actor _owner;
    private readonly ActorPathfinder _pathfinder;

    public ActorMovementHandler(Actor owner, ActorPathfinder pathfinder)
    {
        _owner = owner;
        _pathfinder = pathfinder;
    }

    /// <summary>
    /// Moves at the actor's own speed, which the agent is also given so both walk alike.
    /// </summary>
    public void UpdateMovement()
    {
        if (!_pathfinder)
        {
            return;
        }

        float speed = _owner.GetSpeedInUnityUnits();
        if (_pathfinder.CurrentAgent)
        {
            _pathfinder.CurrentAgent.speed = speed;
        }

        UpdateMovementWithSetSpeed(speed);
    }

    /// <summary>
    /// Moves at the given speed, as a dash does while the agent is switched off.
    /// </summary>
    public void UpdateMovementWithSetSpeed(float speed)
    {
        if (!_pathfinder)
        {
            return;
        }

        Transform ownerTransform = _owner.transform;
        Vector3 target = _pathfinder.transform.position;
        Vector3 direction = target - ownerTransform.position;
        direction.y = 0f;

        // The pathfinder is turned to the walking direction, so the actor keeps facing it once it
        // stops.
        if (direction.sqrMagnitude > MIN_DIRECTION_SQR)
        {
            _pathfinder.transform.rotation = Quaternion.LookRotation(direction);
        }

        ownerTransform.position = Vector3.MoveTowards(ownerTransform.position, target, speed * Time.deltaTime);
        UpdateRotation();
    }

    /// <summary>
    /// Turns the actor toward the pathfinder's facing, which Actor.LookAt and the walk set.
    /// </summary>
    public void UpdateRotation()
    {
        if (!_pathfinder)
        {
            return;
        }

        Transform ownerTransform = _owner.transform;
        Quaternion target = _pathfinder.transform.rotation;
        float angle = Quaternion.Angle(ownerTransform.rotation, target);
        float step = TURN_SPEED * Time.deltaTime;
        // Turns by at most this frame's step, e.g. 24 degrees at 60 fps, and lands exactly on the
        // target once it is within reach.
        ownerTransform.rotation = angle <= step ? target : Quaternion.Slerp(ownerTransform.rotation, target, step / angle);
    }
}
