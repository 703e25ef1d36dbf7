using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using System.Collections;

/// <summary>
/// Succeeds once the controller has stayed within MaxMovementDistance of its last anchor point for
/// at least IdleTime seconds.
/// </summary>
[TaskName("Has Been Idling")]
[TaskCategory("JalteLio")]
public class HasBeenIdling : Conditional
{
    [Header("Input")] public SharedChampionController ControllerToCheck;
    public SharedFloat IdleTime = 3f;
    public SharedFloat MaxMovementDistance = 0.5f;

    private SharedFloat _checkInterval = 0.1f;
    private Vector3 _lastPosition;
    private float _idleTimer;
    private bool _isCurrentlyIdle;
    private Coroutine _trackingCoroutine;

    public override void OnStart()
    {
        // Tracking runs as a coroutine on the owner and continues between task runs. It is started
        // only when it is not already running, so the idle timer keeps counting while this task is
        // not active.
        if (_trackingCoroutine == null)
        {
            if (ControllerToCheck?.Value != null)
            {
                StartIdleTracking();
            }
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (ControllerToCheck?.Value == null)
            return TaskStatus.Failure;

        if (_isCurrentlyIdle && _idleTimer >= IdleTime.Value)
        {
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }

    /// <summary>
    /// Starts background tracking of idle behavior for the controller.
    /// </summary>
    void StartIdleTracking()
    {
        if (_trackingCoroutine != null)
        {
            Owner.StopCoroutine(_trackingCoroutine);
        }

        if (ControllerToCheck?.Value != null)
        {
            // Restarting resets the anchor and the timer, so an agent counts as idle from the
            // moment tracking starts.
            _lastPosition = ControllerToCheck.Value.transform.position;
            _idleTimer = 0f;
            _isCurrentlyIdle = true;
            _trackingCoroutine = Owner.StartCoroutine(TrackIdleMovement());
        }
    }

    /// <summary>
    /// Coroutine that continuously checks for movement and updates idle status.
    /// </summary>
    IEnumerator TrackIdleMovement()
    {
        while (ControllerToCheck?.Value != null)
        {
            Vector3 currentPosition = ControllerToCheck.Value.transform.position;
            float distanceMoved = Vector3.Distance(_lastPosition, currentPosition);

            // Distance is measured from the anchor, not from the previous sample. Slow drift
            // therefore accumulates until it passes the threshold.
            if (distanceMoved > MaxMovementDistance.Value)
            {
                // Controller moved beyond threshold - reset idle state
                _idleTimer = 0f;
                _lastPosition = currentPosition;
                _isCurrentlyIdle = false;
            }
            else
            {
                // Controller is idle - increment timer
                _idleTimer += _checkInterval.Value;
                _isCurrentlyIdle = true;
            }

            // Wait for next check
            yield return new WaitForSeconds(_checkInterval.Value);
        }

        _isCurrentlyIdle = false;
        _idleTimer = 0f;
        _trackingCoroutine = null;
    }
}
