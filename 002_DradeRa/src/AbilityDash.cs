/*
 * Moves the owner in a flat, straight dash toward a cast target. Execute takes the owner out of
 * the obstacle set and starts a coroutine. The coroutine clamps the target to the data asset's
 * range, cuts it short where terrain blocks it, snaps it to the navmesh and hands it to the owner
 * through ToDash. The owner then reports back through the IDashCallbacks methods, which forward
 * start and progress events. On finish or interrupt they restore the obstacle and animation speed
 * and report the cast outcome.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// An ability which allows the player to dash quickly towards a location.
/// </summary>
public class AbilityDash : BaseAbility, IDashCallbacks
{
    private const float AGENT_MAX_DISTANCE_FOR_SAMPLE = 5f;
    private const float LANDING_SAMPLE_DISTANCE = 1f;
    private const float PROBE_FALLBACK_RADIUS = 0.5f;
    private const float MIN_DASH_DISTANCE = 0.01f;
    private const float MAX_ANIMATION_SPEED = 3f;

    private AbilityDashDataSO _dashDataSO => _casteableData as AbilityDashDataSO;
    /// <summary>
    /// Set before the collision check, so it points at the requested target even when the dash is
    /// cut short.
    /// </summary>
    private Vector3 _dashDirection = Vector3.forward;
    public event Delegates.VoidVector3Delegate OnDashBegan;
    /// <param name="normalizedProgress">0=start, 1=end</param>
    public event Delegates.VoidFloatDelegate OnDashProgress;

    public override void InitializeAbilityIndicators(float extraRange = 0)
    {
        _indicatorManager.SetResizableMinRange(_dashDataSO.MinDashDistance);
        _indicatorManager.SetDynamicIndicatorsSize(new IndicatorSize(_dashDataSO.indicatorWidth, _dashDataSO.MaxDashDistance), this);
    }

    public override void UpdateAbilityIndicators()
    {
    }

    public override void Execute(CastData castData)
    {
        Owner.Pathfinder.DeactivateObstacle();
        Owner.Pathfinder.DisableObstacle();
        StartCoroutine(DashCoroutine(castData));
    }

    private IEnumerator DashCoroutine(CastData castData)
    {
        // Waits for the end of two frames after Execute before measuring, so the origin is read
        // after those frames rather than at cast time.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Vector3 origin = Owner.Pathfinder.transform.position;
        Vector3 destination = GetClampedPosition(castData.TargetPosition);
        _dashDirection = GetFlatDirection(origin, destination);
        float requestedDistance = Vector3.Distance(origin, destination);
        destination = CheckCollision(destination);
        float actualDistance = Vector3.Distance(origin, destination);

        float animationSpeed = 1f;
        if (_dashDataSO.compressAnimationWhenBlocked)
        {
            animationSpeed = GetAnimationSpeed(requestedDistance, actualDistance);
            Owner.AnimatorController?.ChangeSpeed(animationSpeed);
        }

        DashData dashData = new DashData(_dashDataSO.DashSpeed, destination, this, animationSpeed);
        Owner.ToDash(dashData);

        // If ToDash didn't put the owner into the dashing state, the cast is closed here: the
        // obstacle and animation speed are restored and an interrupted outcome is reported.
        if (Owner.GetMovementState() != ActorMovementStates.Dashing)
        {
            EndDash();
            NotifyExecutionFinished(CastOutcome.Interrupted);
        }
    }

    private float GetAnimationSpeed(float requestedDistance, float actualDistance)
    {
        // A dash that barely moves gets the top speed, which also avoids dividing by a near-zero
        // distance. Otherwise a dash requested at 6 and blocked at 3 plays at 2x, and one blocked
        // at 1 gives 6, clamped to 3.
        if (actualDistance <= MIN_DASH_DISTANCE)
        {
            return MAX_ANIMATION_SPEED;
        }
        return Mathf.Clamp(requestedDistance / actualDistance, 1f, MAX_ANIMATION_SPEED);
    }

    private Vector3 GetClampedPosition(Vector3 targetPosition)
    {
        // Measured from the spell caster, not the pathfinder. A target 10 away with max 6 lands 6
        // along the same line, and one 0.5 away with min 2 is pushed out to 2.
        float clampedDistance = Mathf.Clamp(Vector3.Distance(targetPosition, _spellCaster.transform.position), _dashDataSO.MinDashDistance, _dashDataSO.MaxDashDistance);
        Vector3 direction = (targetPosition - _spellCaster.transform.position).normalized;
        return direction * clampedDistance + _spellCaster.transform.position;
    }

    private Vector3 CheckCollision(Vector3 targetPosition)
    {
        Vector3 origin = Owner.Pathfinder.transform.position;

        Vector3 direction = targetPosition - origin;
        direction.y = 0f;
        float distance = direction.magnitude;
        // Only horizontal distance counts; a target within 0.01 keeps the owner in place.
        if (distance <= MIN_DASH_DISTANCE)
        {
            return origin;
        }

        direction /= distance;

        // Dashes that pass walls are stopped only by the training boundary. If no navmesh is found
        // within 5 of that point, the full terrain check below is used instead.
        if (_dashDataSO.canDashThroughWalls)
        {
            float distanceToBoundary = TerrainProbe.GetDistanceBlockedByTerrain(origin, direction, distance, GetProbeRadius(), TerrainCategory.TrainingBoundary);
            Vector3 boundarySample = origin + direction * distanceToBoundary;
            if (NavMesh.SamplePosition(boundarySample, out NavMeshHit boundaryHit, AGENT_MAX_DISTANCE_FOR_SAMPLE, NavMesh.AllAreas))
            {
                return boundaryHit.position;
            }
        }

        float distanceToTerrain = TerrainProbe.GetDistanceBlockedByTerrain(origin, direction, distance, GetProbeRadius(), TerrainCategory.All);
        // The flattened direction keeps the landing at the origin's height. The navmesh sample
        // below snaps it to the ground; when none is found within 1, the unsnapped point is used.
        Vector3 landing = origin + direction * distanceToTerrain;

        if (!NavMesh.SamplePosition(landing, out NavMeshHit navHit, LANDING_SAMPLE_DISTANCE, NavMesh.AllAreas))
        {
            return landing;
        }

        return navHit.position;
    }

    private float GetProbeRadius()
    {
        NavMeshAgent agent = Owner.Pathfinder.CurrentAgent;
        if (!agent)
        {
            return PROBE_FALLBACK_RADIUS;
        }
        return agent.radius;
    }

    private Vector3 GetFlatDirection(Vector3 origin, Vector3 destination)
    {
        Vector3 direction = destination - origin;
        direction.y = 0f;
        if (direction.sqrMagnitude <= 0f)
        {
            return Owner.transform.forward;
        }
        return direction.normalized;
    }

    public void OnDashStarted()
    {
        StartEffect();
        OnDashBegan?.Invoke(_dashDirection);
    }

    public void OnDashProgressed(float normalizedProgress)
    {
        OnDashProgress?.Invoke(normalizedProgress);
    }

    public void OnDashFinished()
    {
        EndDash();
        DashFinished();
        NotifyExecutionFinished(CastOutcome.Completed);
    }

    public void OnDashInterrupted()
    {
        EndDash();
        CasteableInterrupt();
        NotifyExecutionFinished(CastOutcome.Interrupted);
    }

    private void EndDash()
    {
        // Resets the speed only under the same flag that changed it in DashCoroutine.
        if (_dashDataSO.compressAnimationWhenBlocked)
        {
            Owner.AnimatorController?.ChangeSpeed(1f);
        }
        Owner.Pathfinder.EnableObstacle();
    }
}
