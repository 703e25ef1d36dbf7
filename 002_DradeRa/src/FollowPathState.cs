using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State that follows a predefined path of waypoints.
/// 
/// Manages progression through a series of world positions, automatically
/// advancing to the next point when reached. Includes intelligent skipping
/// of waypoints that would require backtracking (angle check).
/// </summary>
public class FollowPathState : SimpleState
{
    /// <summary>
    /// Compared against squared distance, so the arrival radius is about 1.22 units, the square
    /// root of 1.5.
    /// </summary>
    private const float MIN_DISTANCE_TO_NEXT_PATH_POINT_SQR = 1.5f;

    #region Fields

    /// <summary>
    /// List of waypoints to follow in order.
    /// </summary>
    private List<Vector3> _path;

    /// <summary>
    /// Current target index in the path. Incremented as actor progresses.
    /// </summary>
    private int _currentPathIndex = 0;

    #endregion

    /// <summary>
    /// Creates a new FollowPathState.
    ///
    /// <param name="path">List of waypoint positions in order.</param>
    /// <param name="finiteStateMachine">State machine managing this state.</param>
    /// </summary>
    public FollowPathState(List<Vector3> path, SimpleFiniteStateMachine finiteStateMachine) : base("FollowPath")
    {
        _path = path;
        this.finiteStateMachine = finiteStateMachine;
    }

    #region Implementation of SimpleState

    /// <summary>
    /// Called every frame while in this state.
    ///
    /// Checks arrival to next path point. When reached, advances to next point
    /// (skipping backtrack points). Issues walk command to next point.
    /// </summary>
    public override void OnUpdate()
    {
        // Short-circuit order matters: the skip-ahead pass runs only on frames where no waypoint
        // was reached, and a walk command is issued on every such frame while points remain.
        if (CheckArrivalToNextPath() || CalculateNextPathPosition())
        {
            finiteStateMachine.Controller.ToWalk(_path[_currentPathIndex]);
        }
    }

    #endregion

    /// <summary>
    /// Calculates the next valid path point, skipping points that would require backtracking.
    ///
    /// Uses angle check (135°) to determine if next point is forward or backward relative
    /// to current position. If point is behind us, skip to the one after.
    ///
    /// <returns>True if there are more path points to follow.</returns>
    /// </summary>
    private bool CalculateNextPathPosition()
    {
        // Past the end of the path nothing is issued, so the actor keeps its last command.
        if (_currentPathIndex >= _path.Count)
        {
            return false;
        }

        var currentPosition = finiteStateMachine.transform.position;

        // Skip points behind us (angle check prevents backtracking)
        while (_currentPathIndex + 1 < _path.Count && Vector3.Angle(currentPosition - _path[_currentPathIndex], _path[_currentPathIndex + 1] - _path[_currentPathIndex]) < 135)
        {
            _currentPathIndex++;
        }

        return true;
    }

    /// <summary>
    /// Checks if actor has reached the current path point.
    ///
    /// Compares squared distance (faster than magnitude) with threshold.
    /// If reached and not at end, advances to next point.
    ///
    /// <returns>True if arrived at a valid next point.</returns>
    /// </summary>
    private bool CheckArrivalToNextPath()
    {
        if (_currentPathIndex < _path.Count && (finiteStateMachine.Controller.transform.position - _path[_currentPathIndex]).sqrMagnitude < MIN_DISTANCE_TO_NEXT_PATH_POINT_SQR)
        {
            _currentPathIndex++;
            // Reaching the final point returns false, so no walk command goes to an index past the
            // end.
            return _currentPathIndex < _path.Count;
        }

        return false;
    }
}
