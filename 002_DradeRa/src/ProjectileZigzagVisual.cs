using UnityEngine;

/// <summary>
/// Offsets this child visual sideways along local X in a zigzag keyed to the
/// distance the projectile has travelled, not to time, blended with Perlin
/// noise from a random seed. A ramp over the first distance keeps the bolt
/// straight leaving the gun. Attach to the visual child, not the projectile
/// root.
/// </summary>
public class ProjectileZigzagVisual : MonoBehaviour
{
    [SerializeField] private float _amplitude = 0.2f;
    [SerializeField] private float _wavelength = 2.2f;
    [SerializeField, Tooltip("Blend from a regular zigzag (0) to irregular noise (1)."), Range(0f, 1f)] private float _jitter = 0.35f;
    [SerializeField, Tooltip("Distance over which the zigzag grows from nothing, so the bolt leaves the gun in a straight line.")] private float _rampDistance = 1.5f;

    private Projectile _projectile;
    private Vector3 _lastProjectilePosition;
    private float _travelled;
    private float _seed;

    private void Awake()
    {
        _projectile = GetComponentInParent<Projectile>();
        _seed = Random.value * 100f;
    }

    private void Start()
    {
        _lastProjectilePosition = _projectile.transform.position;
    }

    private void LateUpdate()
    {
        // Freezes the offset once destruction begins, so the visual does not jump while fading.
        if (_projectile.ProjectileState != ProjectileState.Travelling) return;
        var currentPosition = _projectile.transform.position;
        _travelled += Vector3.Distance(currentPosition, _lastProjectilePosition);
        _lastProjectilePosition = currentPosition;

        var phase = _travelled / _wavelength;
        // Perlin output in 0 to 1 is remapped to -1 to 1 to match the triangle wave.
        var noise = Mathf.PerlinNoise(_seed, phase * 3f) * 2f - 1f;
        var profile = Mathf.Lerp(TriangleWave(phase), noise, _jitter);
        // For example, after 0.75 units with a ramp of 1.5, the offset is at half amplitude.
        float ramp = _rampDistance > 0f ? Mathf.Clamp01(_travelled / _rampDistance) : 1f;

        transform.localPosition = Vector3.right * (profile * _amplitude * ramp);
    }

    /// <summary>
    /// Triangle wave from -1 to 1 with period 1, starting at 0 when the phase is 0, so the bolt
    /// leaves on centre.
    /// </summary>
    private static float TriangleWave(float phase)
    {
        return 4f * Mathf.Abs(Mathf.Repeat(phase + 0.25f, 1f) - 0.5f) - 1f;
    }
}
