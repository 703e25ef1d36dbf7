/*
 * Produces spawn points beside an actor, perpendicular to the nearby stretch of lane path. Calls
 * alternate between the left and right side. The distance is drawn from a progression range and
 * scaled by the actor's current speed.
 */
using UnityEngine;

public class PerpendicularToLanePositionGetter : ISpawnPositions
{
    private readonly Vector3[] _path;
    private readonly Actor _owner;
    private RangeValuesProgression _range;


    private Vector3 _leftPerpendicular;
    private Vector3 _rightPerpendicular;
    private bool _moveLeft;

    public PerpendicularToLanePositionGetter(Vector3[] path,Actor owner, RangeValuesProgression intervalTime)
    {
        _path = path;
        _owner = owner;
        _range = intervalTime;
    }

    public Vector3 GetRandomPosition()
    {
        // Recomputed on each call because the owner moves along the lane.
        ReloadPerpendiculars(_path);
        float distance = _range.GetValueInRange();
        Vector3 direction = _moveLeft ? _leftPerpendicular : _rightPerpendicular;
        // _moveLeft starts false, so the first point goes right, the second left, and so on.
        _moveLeft = !_moveLeft;
        // The random distance is multiplied by the owner's speed after conversion through
        // EasingUtil, so faster owners get spawns farther out.
        float limitedDistance = EasingUtil.EspaceLolToUni(_owner.GetSpeed())*distance;
        return _owner.transform.position + direction.normalized * limitedDistance;
    }
    private void ReloadPerpendiculars(Vector3[] path)
    {
        // canSpawn is set true on every reload, even when the path lookup fails.
        canSpawn = true;
        var localPath = LanePathUtils.GetPathRangeArroundPosition(path, _owner.gameObject.transform.position, 2);
        // On an empty local path, the previous perpendiculars stay in place. Before any success
        // they are zero vectors, and a zero vector normalizes to zero, so the spawn point equals
        // the owner's position.
        if (localPath.Length == 0)
        {
            Debug.LogError(">>>> PerpendicularToLanePositionGetter: GetPathRangeArroundPosition returned empty path");
            return;
        }
        // Direction runs from the last to the first local point. Rotating it ±90° in the XZ plane
        // gives the sides, for example (1,0,0) gives left (0,0,1) and right (0,0,-1).
        var direction = localPath[0] - localPath[^1];
        _leftPerpendicular = new Vector3(-direction.z, 0, direction.x);
        _rightPerpendicular = new Vector3(direction.z, 0, -direction.x);
    }

    public bool canSpawn { get; set; }
}
