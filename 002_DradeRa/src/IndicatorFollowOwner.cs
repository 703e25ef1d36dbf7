/*
 * Keeps an indicator at an offset in a followed transform's local space, set in LateUpdate; the
 * offset's height is zeroed, and StopFollowing leaves the indicator where it last was.
 */
using UnityEngine;

public class IndicatorFollowOwner : MonoBehaviour
{
    private Transform _transformToFollow;
    private Vector3 _offset;

    private void LateUpdate()
    {
        if (_transformToFollow != null)
        {
            transform.position = _transformToFollow.transform.TransformPoint(_offset);
        }
    }

    public void SetTransformToFollow(Transform transform, Vector3 offset)
    {
        _transformToFollow = transform;
        _offset = offset;
        _offset.y = 0;
    }

    public void StopFollowing()
    {
        _transformToFollow = null;
    }
}
