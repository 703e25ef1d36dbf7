using UnityEngine;

/// <summary>
/// Rotates this transform around its parent's forward axis so that it faces
/// the main camera as much as possible. Attach to a child GameObject, not the
/// projectile root.
/// </summary>
public class ProjectileAxialBillboard : MonoBehaviour
{
    private Transform _camera;

    /// <summary>
    /// Picks up the main camera lazily and does nothing on frames where none exists.
    /// </summary>
    void LateUpdate() {
        if (!_camera) {
            if (!Camera.main) return;
            _camera = Camera.main.transform;
        }

        var axis = transform.parent ? transform.parent.forward : Vector3.forward;
        var toCamera = Vector3.ProjectOnPlane(-_camera.forward, axis);
        // When the camera looks straight down the axis the projection is near zero and
        // LookRotation would be undefined, so the last rotation is kept.
        if (toCamera.sqrMagnitude < 0.0001f) return;

        transform.rotation = Quaternion.LookRotation(-toCamera, -axis);
    }
}
