using UnityEngine;

/// <summary>
/// A star of line arms with an optional core line. Each arm is a line from the centre straight to
/// (0, 0, length), and its length and width follow curves over the cast. The length is the arm length,
/// multiplied by the forward extent of the ShapeCollisionDetection above when it comes from the shape.
/// Once the duration runs out the star holds its last shape.
/// </summary>
public class StarBurstVisual : MonoBehaviour
{
    [SerializeField]
    private LineRenderer[] _arms = new LineRenderer[0];

    [SerializeField]
    private LineRenderer _core;

    [Tooltip("Seconds the curves take to play. Once it runs out the star holds its last shape")]
    [SerializeField]
    private float _duration = 0.3f;

    [Tooltip("In Unity units, or as a multiplier of the shape's forward extent when the length comes from the shape")]
    [Header("Arms")]
    [SerializeField]
    private float _armLength = 1f;

    [SerializeField]
    private float _armWidth = 0.5f;

    [SerializeField]
    private AnimationCurve _armLengthOverLifetime = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [SerializeField]
    private AnimationCurve _armWidthOverLifetime = AnimationCurve.Constant(0f, 1f, 1f);

    [Header("Core")]
    [SerializeField]
    private float _coreSize = 1f;

    [SerializeField]
    private AnimationCurve _coreSizeOverLifetime = AnimationCurve.Constant(0f, 1f, 1f);

    [Tooltip("Takes the arm length from the ShapeCollisionDetection above this object, so the arms reach as far as the hitbox")]
    [SerializeField]
    private bool _armLengthFromShape;

    private float _length;

    private float _elapsedTime;

    private void Start()
    {
        // The shape is only looked up when the flag is on. Otherwise it stays null and the
        // multiplier below falls back to 1.
        var shape = _armLengthFromShape ? GetComponentInParent<ShapeCollisionDetection>() : null;

        // For example, an arm length of 1.5 on a shape with forward extent 4 gives 6 units, and
        // without the shape it stays 1.5. This value is fixed at Start, so later changes to the
        // shape don't reach the arms.
        _length = _armLength * (shape ? shape.ForwardExtent : 1f);

        foreach (var arm in _arms)
        {
            // Local space keeps the arms turning with this object. Point 0 stays at the centre,
            // and only point 1 is moved in Refresh.
            arm.useWorldSpace = false;
            arm.positionCount = 2;
            arm.SetPosition(0, Vector3.zero);
        }

        if (_core)
        {
            _core.useWorldSpace = false;
            _core.positionCount = 2;
        }

        // Applies the curves' starting values before the first rendered frame, so the star never
        // shows the line positions stored in the prefab.
        Refresh(0f);
    }

    private void Update()
    {
        _elapsedTime += Time.deltaTime;

        // Progress stays at 1 once the duration has passed, which holds the last shape.
        Refresh(Mathf.Clamp01(_elapsedTime / _duration));
    }

    private void Refresh(float progress)
    {
        var armLength = _length * _armLengthOverLifetime.Evaluate(progress);
        var armWidth = _armWidth * _armWidthOverLifetime.Evaluate(progress);

        foreach (var arm in _arms)
        {
            arm.SetPosition(1, Vector3.forward * armLength);
            arm.widthMultiplier = armWidth;
        }

        if (!_core)
        {
            return;
        }

        var coreSize = _coreSize * _coreSizeOverLifetime.Evaluate(progress);

        // The core is centred on the origin. A size of 2 spans from -1 to 1 along z and is also 2
        // wide.
        _core.SetPosition(0, Vector3.back * coreSize / 2f);
        _core.SetPosition(1, Vector3.forward * coreSize / 2f);
        _core.widthMultiplier = coreSize;
    }
}
