/*
 * Picks a point beside the lane for a champion. Lane nodes near the champion give the local lane
 * direction. The left or right horizontal perpendicular of that direction is used in turn across
 * runs. The point lies at a random distance between MinDistance and MaxDistance, scaled by the
 * champion's speed after EasingUtil.EspaceLolToUni. OnAwake caches the full lane path, OnStart
 * writes the point into positionToGoTo, and OnUpdate fails while that output is still zero.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskName("Get Perpendicular Lane Position")]
public class GetPerpendicularLanePosition : Action
{
    public SharedChampionController ChampionController;

    public SharedLane Lane;
    public SharedFloat MaxDistance;
    public SharedFloat MinDistance;
    public SharedFloat BiasMinimum = 2f;
    [Header("Debug")] public bool EnableDebugGizmos = true;
    public Color LeftPerpColor = Color.blue;
    public Color RightPerpColor = Color.red;
    public Color PathDirColor = Color.green;
    public Color TargetPositionColor = Color.yellow;
    public float GizmoLineLength = 5f;

    [Header("Output")] [BehaviorDesigner.Runtime.Tasks.Tooltip("Position picked to move toward.")]
    public SharedVector3 positionToGoTo;


    // internals
    private Vector3[] _lanePath;

    /// <summary>
    /// Starts false, so the first run goes right, the next goes left, and so on; the flag keeps its
    /// value between runs of this task.
    /// </summary>
    private bool _moveLeft;
    private bool _canSpawn;
    private Vector3 _leftPerp, _rightPerp;
    private RangeValues _range;
    private Vector3 _pathDir;
    private Vector3 _currentPosition;

    public override void OnAwake()
    {
        _lanePath = LanePathUtils.GetPathCompleteTerrain(Lane.Value);
        _range = new RangeValues(MinDistance.Value, MaxDistance.Value);
    }

    public override void OnStart()
    {
        // Cleared first so any early return leaves zero, which OnUpdate reads as Failure.
        positionToGoTo.Value = Vector3.zero;

        if (ChampionController.Value == null || _lanePath == null || _lanePath.Length == 0)
            return;

        _currentPosition = ChampionController.Value.transform.position;

        // cache your lane perpendiculars
        ReloadPerpendiculars();

        if (!_canSpawn)
            return;

        // alternate left/right
        var chosenDir = _moveLeft ? _leftPerp : _rightPerp;
        _moveLeft = !_moveLeft;

        float biasedOffset = GetBiasedOffset();
        var speed = EasingUtil.EspaceLolToUni(ChampionController.Value.GetSpeed());
        float actualOffset = speed * biasedOffset;
        positionToGoTo.Value = _currentPosition + (chosenDir.normalized * actualOffset);
    }

    public override TaskStatus OnUpdate()
    {
        if (!_canSpawn || positionToGoTo.Value == Vector3.zero)
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }

    private float GetBiasedOffset()
    {
        float t = UnityEngine.Random.value;

        // Apply power to bias toward 0 (center)
        float biased = Mathf.Pow(t, BiasMinimum.Value);

        // Inverting makes the pick lean toward MaxDistance: with BiasMinimum 2, t = 0.5 gives 0.25
        // and then 0.75, so MinDistance 2 and MaxDistance 6 give 5.
        biased = 1f - biased;

        return Mathf.Lerp(MinDistance.Value, MaxDistance.Value, biased);
    }

    private void ReloadPerpendiculars()
    {
        // Reset first so a too-short sub-path leaves the task unable to produce a point.
        _canSpawn = false;

        var subPath = LanePathUtils.GetPathRangeArroundPosition(
            _lanePath, ChampionController.Value.transform.position, 2);

        if (subPath.Length < 2)
        {
            Debug.LogError("GetPerpendicularLanePosition: need at least 2 lane nodes.");
            return;
        }

        _pathDir = subPath[1] - subPath[0];
        // The direction is rotated 90 degrees about Y: for a path heading along +Z, left is -X and
        // right is +X; both keep the path segment's length until OnStart normalizes them.
        _leftPerp = new Vector3(-_pathDir.z, 0, _pathDir.x);
        _rightPerp = new Vector3(_pathDir.z, 0, -_pathDir.x);

        _canSpawn = true;
    }
}
