/*
 * Locks the GameObject's world rotation to its value at Start by writing it back every frame.
 */
using UnityEngine;

public class FixedRotation : MonoBehaviour
{
    private Quaternion _targetRotation;

    private void Start()
    {
        _targetRotation = transform.rotation;
    }

    private void Update()
    {
        transform.rotation = _targetRotation;
    }
}
