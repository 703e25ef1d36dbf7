using UnityEngine;

/// <summary>
/// Spawns a prefab once on activation, at its own position plus an offset, as an
/// independent object: the clone is parented to nothing, so it outlives its owner.
/// </summary>
public class SpawnDetachedObject : MonoBehaviour {
    [SerializeField]
    private GameObject _prefab;

    [SerializeField]
    private Vector3 _offset = Vector3.zero;

    [SerializeField]
    private bool _inheritRotation = true;

    private void Start() {
        if (_prefab == null) {
            Debug.LogError($">>>SpawnDetachedObject: no prefab assigned on {name}.");
            return;
        }

        // When rotation is not inherited, the clone is placed in world orientation.
        Quaternion rotation = _inheritRotation ? transform.rotation : Quaternion.identity;

        // No parent is passed, so destroying this object leaves the clone in place.
        Instantiate(_prefab, transform.position + _offset, rotation);
    }
}
