/*
 * Draws a short-lived laser as two local-space line renderers along this object's forward. A beam
 * runs from _startOffset to the collision shape's forward extent, and an orb segment slides along
 * it, with widths set by curves over _duration. Update clamps progress to 0 to 1, so after
 * _duration the visual holds its final frame.
 */
using UnityEngine;

[RequireComponent(typeof(ShapeCollisionDetection))]
public class LaserBeamVisual : MonoBehaviour
{
    [SerializeField] private float _duration = 0.3f;

    [SerializeField]
    [Tooltip(
        "Distance along the pawn's forward where the beam starts, e.g. the gun muzzle.")]
    private float _startOffset = 0.5f;

    [Header("Beam")]
    [SerializeField] private float _beamWidth = 0.9f;

    [SerializeField]
    private AnimationCurve _beamWidthOverLifetime = new AnimationCurve(
        new Keyframe(0f, 0.3f),
        new Keyframe(0.1f, 1f),
        new Keyframe(0.6f, 0.8f),
        new Keyframe(1f, 0f));

    [SerializeField] private LineRenderer _beam;

    [Header("Orb")]
    [SerializeField] private float _orbWidth = 1.4f;
    [SerializeField] private float _orbLength = 2.5f;

    [SerializeField]
    private AnimationCurve _orbTravel = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [SerializeField]
    private AnimationCurve _orbWidthOverLifetime = new AnimationCurve(
        new Keyframe(0f, 1f),
        new Keyframe(0.8f, 1f),
        new Keyframe(1f, 0f));

    [SerializeField] private LineRenderer _orb;

    private float _length;
    private float _elapsedTime;

    private void Start()
    {
        // Read once, so later changes to the shape's extent do not move the beam.
        _length = GetComponent<ShapeCollisionDetection>().ForwardExtent;

        _beam.useWorldSpace = false;
        _beam.positionCount = 2;
        _beam.SetPosition(0, Vector3.forward * _startOffset);
        _beam.SetPosition(1, Vector3.forward * _length);

        _orb.useWorldSpace = false;
        _orb.positionCount = 2;

        Refresh(0f);
    }

    private void Update()
    {
        _elapsedTime += Time.deltaTime;
        Refresh(Mathf.Clamp01(_elapsedTime / _duration));
    }

    private void Refresh(float progress)
    {
        _beam.widthMultiplier = _beamWidth * _beamWidthOverLifetime.Evaluate(progress);

        // The orb is a segment _orbLength long, centred on head and clipped to the beam. With
        // start 0.5, length 10 and progress 0.5, the default ease gives a head of 5.25 and an orb
        // from 4 to 6.5.
        var head = Mathf.Lerp(_startOffset, _length, _orbTravel.Evaluate(progress));
        var halfOrb = _orbLength / 2;
        _orb.SetPosition(0, Vector3.forward * Mathf.Max(_startOffset, head - halfOrb));
        _orb.SetPosition(1, Vector3.forward * Mathf.Min(_length, head + halfOrb));
        _orb.widthMultiplier = _orbWidth * _orbWidthOverLifetime.Evaluate(progress);
    }
}
