/*
 * Each frame moves this object to a target's position plus a fixed offset; without a target it
 * stays where it is.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    private Transform _targetToFollow;
    private Vector3 _offset;

    private void Update()
    {
        if (_targetToFollow != null)
            transform.position = _targetToFollow.position + _offset;
    }

    public void SetTarget(Transform target)
    {
        _targetToFollow = target;
    }

    public void SetOffset(Vector3 offset)
    {
        _offset = offset;
    }
}
