using UnityEngine;

/// <summary>
/// Emits a single volley of bullets on start, optionally after a delay.
/// The bullet count is picked at random between the two inclusive bounds;
/// bullets are spread evenly along local X around the center, each with a
/// small random offset along local Z.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ProjectileBulletVolley : MonoBehaviour
{
    /// <summary>
    /// Random.Range with ints excludes the upper bound, hence the +1 below so y itself can be
    /// picked.
    /// </summary>
    [Tooltip("Inclusive min (x) and max (y) bullets per volley. Keep the particle system's Max Particles at or above y.")]
    [SerializeField] private Vector2Int _bulletCountRange = new Vector2Int(2, 4);
    [SerializeField] private float _lateralSpacing = 0.4f;
    [SerializeField] private float _maxForwardJitter = 0.35f;
    [SerializeField] private float _delay;

    private void Start()
    {
        if (_delay > 0)
            Invoke(nameof(EmitVolley), _delay);
        else
            EmitVolley();
    }

    /// <summary>
    /// For example, 3 bullets with 0.4 spacing start at -0.4 and sit at -0.4, 0 and 0.4.
    /// </summary>
    private void EmitVolley()
    {
        var ps = GetComponent<ParticleSystem>();
        int count = Random.Range(_bulletCountRange.x, _bulletCountRange.y + 1);

        // Bullets fan out along local X from the launcher's center.
        float start = -(count - 1) * 0.5f * _lateralSpacing;
        for (int i = 0; i < count; i++)
        {
            var emitParams = new ParticleSystem.EmitParams
            {
                position = new Vector3(
                    start + i * _lateralSpacing,
                    0f,
                    Random.Range(-_maxForwardJitter, _maxForwardJitter)),
                applyShapeToPosition = false
            };
            ps.Emit(emitParams, 1);
        }
    }
}
