using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The NavMeshAgent an actor walks with. It lives on its own object beside the actor (Actor moves
/// it out to its parent), runs ahead along the path, and the movement states bring the actor after
/// it through ActorMovementHandler. The destination is kept apart from the agent, so a walk that is
/// paused, or blocked by a state that forbids moving, can be resumed later.
/// </summary>
public class ActorPathfinder : MonoBehaviour
{
    /// <summary>
    /// How far from a requested point the closest point on the navmesh may be.
    /// </summary>
    private const float MAX_SAMPLE_DISTANCE = 5f;

    /// <summary>
    /// Flat distance under which the actor counts as standing on a point.
    /// </summary>
    private const float ARRIVAL_DISTANCE = 0.1f;

    private Actor _owner;
    private NavMeshAgent _agent;
    private NavMeshObstacle _obstacle;

    private Vector3 _destination;
    private bool _hasDestination;
    private bool _isPaused;
    // True once the agent was sent toward the destination, so a destination only recorded is not
    // taken for a path the agent gave up.
    private bool _pathRequested;
    private bool _obstacleActive = true;

    public NavMeshAgent CurrentAgent => _agent;

    /// <summary>
    /// The agent's path while it walks toward a destination, null otherwise.
    /// </summary>
    public NavMeshPath CurrentPath => HasPath() ? _agent.path : null;

    public void Initialize(Actor owner)
    {
        _owner = owner;
        _agent = GetComponent<NavMeshAgent>();
        _obstacle = GetComponent<NavMeshObstacle>();
        _destination = transform.position;
        _hasDestination = false;
        _isPaused = false;
    }

    /// <summary>
    /// The obstacle carves the navmesh only while the agent is on and the actor stands still, so
    /// other agents walk around it without it blocking its own path.
    /// </summary>
    private void LateUpdate()
    {
        if (_obstacle && _obstacleActive)
        {
            _obstacle.enabled = ValidAgent() && !IsMoving();
        }
    }

    /// <summary>
    /// Walks to the closest navmesh point of the destination. False, with nothing changed, when
    /// the agent can't move or no navmesh point is near enough.
    /// </summary>
    public bool GoTo(Vector3 destination)
    {
        if (!ValidAgent())
        {
            return false;
        }

        if (!NavMesh.SamplePosition(destination, out NavMeshHit hit, MAX_SAMPLE_DISTANCE, NavMesh.AllAreas))
        {
            return false;
        }

        if (!_agent.SetDestination(hit.position))
        {
            return false;
        }

        _destination = hit.position;
        _hasDestination = true;
        _pathRequested = true;
        _isPaused = false;
        _agent.isStopped = false;
        return true;
    }

    /// <summary>
    /// Records where the actor means to go without starting the walk; GoTo or Resume starts it.
    /// </summary>
    public void SetDestination(Vector3 destination)
    {
        _destination = destination;
        _hasDestination = true;
        _pathRequested = false;
    }

    public Vector3 GetDestination()
    {
        return _hasDestination ? _destination : transform.position;
    }

    /// <summary>
    /// True while a destination is set that the actor has not reached yet.
    /// </summary>
    public bool HasDestination()
    {
        return _hasDestination && !ArrivedAtDestination();
    }

    public bool HasPath()
    {
        return ValidAgent() && _hasDestination && _agent.hasPath;
    }

    /// <summary>
    /// True once the actor stands on its destination, also when it has none; or when the agent
    /// has given up its path and the actor has caught up with it, as at an unreachable point.
    /// </summary>
    public bool ArrivedAtDestination()
    {
        if (!_hasDestination)
        {
            return true;
        }

        Vector3 position = _owner ? _owner.transform.position : transform.position;
        if (FlatDistance(position, _destination) <= ARRIVAL_DISTANCE)
        {
            return true;
        }

        return _pathRequested && !_isPaused && ValidAgent() && !_agent.pathPending && !_agent.hasPath
            && FlatDistance(position, transform.position) <= ARRIVAL_DISTANCE;
    }

    /// <summary>
    /// The actor wants to move: it has a destination it has not reached and is not paused.
    /// </summary>
    public bool IsAttemptingToMove()
    {
        return _hasDestination && !_isPaused && !ArrivedAtDestination();
    }

    /// <summary>
    /// The agent is actually walking.
    /// </summary>
    public bool IsMoving()
    {
        return ValidAgent() && IsAttemptingToMove();
    }

    public bool ValidAgent()
    {
        return _agent && _agent.isActiveAndEnabled && _agent.isOnNavMesh;
    }

    /// <summary>
    /// Drops the destination and halts the agent where it is.
    /// </summary>
    public void Stop()
    {
        _hasDestination = false;
        _pathRequested = false;
        _isPaused = false;
        _destination = transform.position;
        if (ValidAgent())
        {
            _agent.ResetPath();
        }
    }

    /// <summary>
    /// Halts the agent but keeps the destination, so Resume continues the same walk.
    /// </summary>
    public void Pause()
    {
        _isPaused = true;
        if (ValidAgent())
        {
            _agent.isStopped = true;
        }
    }

    public void Resume()
    {
        _isPaused = false;
        if (!ValidAgent())
        {
            return;
        }

        _agent.isStopped = false;
        if (_hasDestination)
        {
            _pathRequested = _agent.SetDestination(_destination);
        }
    }

    /// <summary>
    /// Brings the agent back onto the actor, switched on, with its path cleared. The destination
    /// is kept, so the walk can still be resumed afterwards.
    /// </summary>
    public void Reset()
    {
        _isPaused = false;
        _pathRequested = false;
        if (_owner)
        {
            transform.position = _owner.transform.position;
        }

        if (!_agent)
        {
            return;
        }

        _agent.enabled = true;
        _agent.Warp(transform.position);
        if (ValidAgent())
        {
            _agent.ResetPath();
        }
    }

    /// <summary>
    /// Switches the agent and obstacle off, for dashes and death; Reset switches the agent on
    /// again.
    /// </summary>
    public void DeactivatePathfinder()
    {
        if (_agent)
        {
            _agent.enabled = false;
        }

        DisableObstacle();
    }

    /// <summary>
    /// Lets the obstacle carve again whenever the actor stands still.
    /// </summary>
    public void EnableObstacle()
    {
        _obstacleActive = true;
        if (_obstacle)
        {
            _obstacle.enabled = ValidAgent() && !IsMoving();
        }
    }

    /// <summary>
    /// Stops switching the obstacle on until EnableObstacle.
    /// </summary>
    public void DeactivateObstacle()
    {
        _obstacleActive = false;
    }

    /// <summary>
    /// Switches the obstacle off now.
    /// </summary>
    public void DisableObstacle()
    {
        if (_obstacle)
        {
            _obstacle.enabled = false;
        }
    }

    /// <summary>
    /// Length of a path along its corners.
    /// </summary>
    public float GetPathDistance(NavMeshPath path)
    {
        float distance = 0f;
        Vector3[] corners = path.corners;
        for (int i = 1; i < corners.Length; i++)
        {
            distance += Vector3.Distance(corners[i - 1], corners[i]);
        }
        return distance;
    }

    private static float FlatDistance(Vector3 a, Vector3 b)
    {
        a.y = 0f;
        b.y = 0f;
        return Vector3.Distance(a, b);
    }
}
