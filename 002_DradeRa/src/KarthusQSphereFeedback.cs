using UnityEngine;

/// <summary>
/// Feedback for Karthus's Lay Waste sphere, from the first frame of the wind-up.
/// </summary>
/// <remarks>
/// Attach it to the sphere prefab.
///
/// The charge-up plays on the object from the outside: it is scaled up over _growDuration,
/// the dissolve sweeps across _growDissolveRange, and the boil ramps across _growBoilRange.
/// Once grown, the mesh is hidden, the burst is fired, and the object is destroyed after
/// _burstDuration.
/// </remarks>
public class KarthusQSphereFeedback : MonoBehaviour
{
    private const string CHARGE_PROPERTY = "_Charge";
    private const string DISSOLVE_PROPERTY = "_Dissolve";
    private const string BOIL_PROPERTY = "_Boil";

    [Header("Growth")]
    [Tooltip("Must match AfterIndicationSpawnCasteablePawn._timeForSpawn on KarthusQIndicator.")]
    [SerializeField] private float _growDuration = 0.5f;
    [SerializeField] private float _startRadius = 0.08f;
    [Tooltip("World units. Second source of truth for now — the Q hitbox is width/2 on the ability's CasteablePawn SO (200 / 64.4 / 2 = 1.5528). Keep them in sync by hand until the sizing rework lands.")]
    [SerializeField] private float _finalRadius = 1.5528f;

    [Tooltip("Higher values snap to the final radius earlier and coast into it.")]
    [SerializeField] private float _growEase = 3f;

    [Tooltip("_Dissolve swept across the wind-up: x at spawn, y at full charge. Starting high makes the orb coalesce out of loose energy instead of popping into existence already solid.")]
    [SerializeField] private Vector2 _growDissolveRange = new Vector2(0.75f, 0f);

    [Tooltip("_Boil swept across the wind-up: x at spawn, y right before the pop. Ramping it up is what telegraphs that the orb is about to go off.")]
    [SerializeField] private Vector2 _growBoilRange = new Vector2(0.01f, 0.09f);

    [Header("Burst")]
    [Tooltip("Fired the frame the mesh is cut off. Its own duration is what keeps this object alive, so give it a Stop Action of None.")]
    [SerializeField] private ParticleSystem _burst;

    [Tooltip("Optional child of the burst that belongs on the floor (the shockwave ring). Kept one radius below the burst root, which sits at the orb's centre, so it follows the ability size instead of a baked offset.")]
    [SerializeField] private Transform _groundAlignedBurst;

    [Tooltip("How long this object survives after the cut, to let the burst finish.")]
    [SerializeField] private float _burstDuration = 0.6f;

    private Renderer _renderer;
    private MaterialPropertyBlock _propertyBlock;
    private Vector3 _groundAnchor;
    private float _elapsedTime;
    private bool _hasBurst;
    private Vector3 _burstScale = Vector3.one;

    private static readonly int ChargeId = Shader.PropertyToID(CHARGE_PROPERTY);
    private static readonly int DissolveId = Shader.PropertyToID(DISSOLVE_PROPERTY);
    private static readonly int BoilId = Shader.PropertyToID(BOIL_PROPERTY);

    void Awake()
    {
        _renderer = GetComponent<Renderer>();
        _propertyBlock = new MaterialPropertyBlock();

        // Captured once before any scaling, so Apply can lift the sphere by its radius from a
        // fixed floor point.
        _groundAnchor = transform.position;

        // The burst's authored scale is kept because it inherits this object's growing scale until
        // it is unparented.
        if (_burst != null) _burstScale = _burst.transform.localScale;

        // Applied in Awake so the first rendered frame already shows the small, dissolved orb
        // instead of the prefab's size.
        Apply(_startRadius, 0f, _growDissolveRange.x, _growBoilRange.x);
        AlignGroundBurst();
    }

    private void AlignGroundBurst()
    {
        if (_groundAlignedBurst == null) return;

        Vector3 localPosition = _groundAlignedBurst.localPosition;
        // The ring sits one final radius below the burst root, e.g. -1.5528 for the default
        // radius, so it lands on the floor.
        _groundAlignedBurst.localPosition = new Vector3(localPosition.x, -_finalRadius, localPosition.z);
    }

    void Update()
    {
        _elapsedTime += Time.deltaTime;

        if (_elapsedTime < _growDuration)
        {
            // A zero duration counts as fully grown and avoids dividing by zero.
            float progress = _growDuration > 0f ? _elapsedTime / _growDuration : 1f;
            // Ease-out: with _growEase 3 at half time, eased = 1 - 0.5^3 = 0.875, so most of the
            // growth happens early.
            float eased = 1f - Mathf.Pow(1f - progress, _growEase);

            Apply(
                Mathf.Lerp(_startRadius, _finalRadius, eased),
                progress,
                Mathf.Lerp(_growDissolveRange.x, _growDissolveRange.y, progress),
                Mathf.Lerp(_growBoilRange.x, _growBoilRange.y, progress));
            return;
        }

        // _hasBurst makes the burst fire exactly once while Update keeps running until the
        // lifetime ends.
        if (!_hasBurst)
        {
            Burst();
        }

        if (_elapsedTime >= _growDuration + _burstDuration)
        {
            Destroy(gameObject);
        }
    }

    private void Burst()
    {
        _hasBurst = true;

        if (_renderer != null)
        {
            _renderer.enabled = false;
        }

        if (_burst == null) return;

        // Unparented in world space so destroying this sphere does not take the burst with it; its
        // scale is then restored.
        _burst.transform.SetParent(null, true);
        _burst.transform.localScale = _burstScale;
        _burst.Play(true);
        Destroy(_burst.gameObject, _burstDuration);
    }

    /// <summary>
    /// Scales the sphere to the given radius and lifts it by that radius above the ground
    /// anchor, so its bottom stays on the ground while it grows, then writes the charge,
    /// dissolve and boil values into the renderer's property block.
    /// </summary>
    private void Apply(float radius, float charge, float dissolve, float boil)
    {
        // Scale is a diameter, so a radius of 1.5528 gives a scale of 3.1056.
        transform.localScale = Vector3.one * (radius * 2f);
        transform.position = _groundAnchor + Vector3.up * radius;

        if (_renderer == null) return;

        _renderer.GetPropertyBlock(_propertyBlock);
        _propertyBlock.SetFloat(ChargeId, Mathf.Clamp01(charge));
        _propertyBlock.SetFloat(DissolveId, Mathf.Clamp01(dissolve));
        // Boil is only floored at zero; charge and dissolve are clamped to 0..1.
        _propertyBlock.SetFloat(BoilId, Mathf.Max(0f, boil));
        _renderer.SetPropertyBlock(_propertyBlock);
    }
}
