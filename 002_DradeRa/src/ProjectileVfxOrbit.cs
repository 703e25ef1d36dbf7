using UnityEngine;

/// <summary>
/// Moves the assigned orbit members on an ellipse around the local forward
/// axis, each with its own phase offset and keeping its own local forward
/// offset. The angle advances with the distance travelled
/// (_unitsPerRevolution per revolution), so an orbit that has not started
/// travelling stays at its start angle. Attach to the projectile root and
/// assign the members in _orbitMembers.
/// </summary>
public class ProjectileVfxOrbit : MonoBehaviour
{
    [SerializeField] private float                 _horizontalRadius = 0.3f;
    [SerializeField] private float                 _verticalRadius   = 0.25f;
    /// <summary>
    /// A value of 0 or less freezes the orbit at the start angle instead of dividing by zero.
    /// </summary>
    [SerializeField] private float                 _unitsPerRevolution = 12f;
    [SerializeField] private float                 _startAngleDegrees = 90f;
    [SerializeField] private OrbitMember[]         _orbitMembers;

    private Vector3 _previousPosition;
    private float   _travelledDistance;

    void Start()
    {
        _previousPosition = transform.position;
        foreach (var member in _orbitMembers)
        {
            // Forward offsets are cached once, so only X and Y are driven afterwards and each
            // member keeps its Z.
            member.CacheForwardOffset();
        }
        ApplyOrbit(); // Settle the start-angle pose whether or not the projectile moves.
    }

    void LateUpdate()
    {
        // Accumulates the actual path length, so stalls and speed changes also slow the spin.
        _travelledDistance += Vector3.Distance(transform.position, _previousPosition);
        _previousPosition = transform.position;
        ApplyOrbit();
    }

    private void ApplyOrbit()
    {
        // For example, 6 units travelled with 12 units per revolution adds 180 degrees, moving a
        // member from 90 to 270 degrees.
        float angle = _startAngleDegrees
                      + (_unitsPerRevolution > 0f
                          ? _travelledDistance / _unitsPerRevolution * 360f
                          : 0f);
        foreach (var member in _orbitMembers)
        {
            member.Apply(angle, _horizontalRadius, _verticalRadius);
        }
    }

    [System.Serializable]
    private class OrbitMember
    {
        [SerializeField] private Transform _target;
        [SerializeField] private float     _phaseDegrees;
        private float _forwardOffset;

        public void CacheForwardOffset()
        {
            // Null members are tolerated and skipped in Apply.
            _forwardOffset = _target != null ? _target.localPosition.z : 0f;
        }

        public void Apply(float angleDegrees, float horizontalRadius, float verticalRadius)
        {
            if (_target == null) return;
            // Cosine drives horizontal X and sine drives vertical Y, tracing the ellipse; the
            // phase spreads members around it.
            float rad = (angleDegrees + _phaseDegrees) * Mathf.Deg2Rad;
            _target.localPosition = new Vector3(
                Mathf.Cos(rad) * horizontalRadius,
                Mathf.Sin(rad) * verticalRadius,
                _forwardOffset);
        }
    }
}
