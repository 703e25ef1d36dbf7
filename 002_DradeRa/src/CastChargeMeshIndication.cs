/*
 * Animates one renderer over the length of a cast. Initialize records the mesh transform's
 * starting x scale and the cast time, and schedules the object's destruction for when the cast
 * time runs out. Each Update then advances the elapsed time, and Refresh narrows the x scale
 * toward a fraction of that starting width while raising the emission intensity, with both shaped
 * by curves. Update does nothing until Initialize has created the property block.
 */
using UnityEngine;

/// <summary>
/// Drives a single mesh as a cast indication: full width at the start of the cast,
/// thinner and more emissive at the end.
/// </summary>
public class CastChargeMeshIndication : MonoBehaviour, ICastIndication
{
    /// <summary>
    /// Looked up once and shared by every instance, so each Refresh sets the colour by id instead
    /// of by string.
    /// </summary>
    static readonly int EMISSION_COLOR = Shader.PropertyToID("_EmissionColor");

    [SerializeField] Renderer _renderer;

    [SerializeField, Tooltip("Width at the end of the cast, as a fraction of the width the mesh starts with.")]
    float _endWidthRatio = 0.35f;
    [SerializeField] AnimationCurve _widthOverCast = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [SerializeField, ColorUsage(true, true), Tooltip("Needs the _EMISSION keyword enabled on the renderer's material.")]
    Color _emissionColor = Color.white;
    [SerializeField] float _startEmissionIntensity = 1f;
    [SerializeField] float _endEmissionIntensity = 3f;
    [SerializeField] AnimationCurve _emissionOverCast = AnimationCurve.EaseInOut(0, 0, 1, 1);

    MaterialPropertyBlock _properties;
    Transform _meshTransform;
    float _baseWidth;
    float _castTime;
    float _elapsedTime;

    public void Initialize(CastData castData)
    {
        if (!_renderer)
        {
            Debug.LogError(">>>CastChargeMeshIndication: " + name + " has no renderer to charge.");
            // Refresh dereferences the renderer on every call, so an indication without one is
            // removed rather than left running.
            Destroy(gameObject);
            return;
        }

        _properties = new MaterialPropertyBlock();
        _meshTransform = _renderer.transform;
        _baseWidth = _meshTransform.localScale.x;
        _castTime = castData.CastTime;
        _elapsedTime = 0;
        Refresh();

        // The destruction delay equals the cast time, so the indication disappears exactly when
        // the charge reaches its end state.
        Destroy(gameObject, _castTime);
    }

    void Update()
    {
        if (_properties == null)
            return;

        _elapsedTime += Time.deltaTime;
        Refresh();
    }

    void Refresh()
    {
        // Progress through the cast, from 0 to 1: with a 2 s cast and 1 s elapsed, t is 0.5. A
        // zero or negative cast time jumps straight to the end state instead of dividing by zero.
        float t = _castTime > 0 ? Mathf.Clamp01(_elapsedTime / _castTime) : 1f;

        Vector3 scale = _meshTransform.localScale;
        // Only x changes. With a base width of 2, a ratio of 0.35 and the curve at 1, the width
        // becomes 2 × 0.35 = 0.7.
        scale.x = _baseWidth * Mathf.Lerp(1f, _endWidthRatio, _widthOverCast.Evaluate(t));
        _meshTransform.localScale = scale;

        float intensity = Mathf.Lerp(_startEmissionIntensity, _endEmissionIntensity, _emissionOverCast.Evaluate(t));
        // The current block is read before the colour is set so that other per-renderer overrides
        // already in it survive the write-back.
        _renderer.GetPropertyBlock(_properties);
        _properties.SetColor(EMISSION_COLOR, _emissionColor * intensity);
        _renderer.SetPropertyBlock(_properties);
    }
}
