/*
 * Picks a strafing destination beside the owner, across the line to a target, switching sides on
 * each call. The step length is the owner's speed, passed through EasingUtil.EspaceLolToUni, times
 * an interval freshly rolled from the range. SetProperties must run before the first call.
 */
using UnityEngine;

public class PerpendicularPositionGetter : ISpawnPositions
{
    private const int DISTANCE = 7;
    private ChampionController _target;
    private Actor _owner;
    private bool _moveUp;
    private RangeValuesProgression _intervalBetweenDirections;
    private float _changeDirectionTimer;

    public void SetProperties(ChampionController target, Actor owner, RangeValues intervalTime)
    {
        _target = target;
        _owner = owner;
        _intervalBetweenDirections = (RangeValuesProgression)intervalTime;
    }

    public void SetProperties(ChampionController target, Actor owner, RangeValuesProgression intervalTime) {
        _target = target;
        _owner = owner;
        _intervalBetweenDirections = intervalTime;
    }

    public Vector3 GetRandomPosition()
    {
        SetNewDirectionTimerThreshold();

        Vector3 ownerPosition = _owner.transform.position;
        // If owner and target share a horizontal position, this normalises to zero and the owner's
        // own position comes back.
        Vector3 dirToTarget = (_target.transform.position - ownerPosition);
        dirToTarget.y = 0;
        dirToTarget.Normalize();

        // Compute both perpendicular directions
        Vector3 perpDesired = new Vector3(-dirToTarget.z, 0, dirToTarget.x);
        Vector3 perpNotDesired = new Vector3(dirToTarget.z, 0, -dirToTarget.x);

        // _moveUp starts false, so the first call goes right. With the target straight ahead along
        // +z, perpDesired is (-1,0,0) and perpNotDesired is (1,0,0).
        Vector3 chosenDir = _moveUp ? perpDesired : perpNotDesired;
        _moveUp = !_moveUp;

        return _owner.transform.position + chosenDir * (EasingUtil.EspaceLolToUni(_owner.GetSpeed()) * _changeDirectionTimer);
    }

    private void SetNewDirectionTimerThreshold()
    {
        _changeDirectionTimer = _intervalBetweenDirections.GetValueInRange();
    }

    public bool canSpawn { get; }
}
