using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sizes and places a visual prefab against an <see cref="AOEPawnShape"/>.
///
/// Where a part should reach is described once, as a <see cref="ShapeAxisFit"/> per
/// axis, and the fit writes it into the prefab's transforms.
///
/// An axis can be reached in two ways.
///
/// <para>
/// <b>Size</b> scales every part on that axis to the measurement.
/// </para>
///
/// <para>
/// <b>Distribute</b> lines up every part along the axis, one after the other,
/// inside the span the shape decides.
/// </para>
/// </summary>
public class ShapeVisualFitter : MonoBehaviour {
    /// <summary>
    /// Rotation beyond which a part is reported as misaligned.
    /// </summary>
    private const float ROTATION_TOLERANCE_DEGREES = 0.01f;

    [SerializeField]
    private ShapeAxisFit _x = new ShapeAxisFit();

    [SerializeField]
    private ShapeAxisFit _y = new ShapeAxisFit();

    [SerializeField]
    private ShapeAxisFit _z = new ShapeAxisFit();

    [Tooltip("The parts of the visual, in the order they sit along the distributed axis.")]
    [SerializeField]
    private List<ShapeVisualPart> _parts = new List<ShapeVisualPart>();

    [Space]
    [Tooltip("Gap left between neighbouring parts on the distributed axis. It is paid out of the shape's measurement.")]
    [SerializeField]
    private float _spacing = 0f;

    [Space]
    [Tooltip("Only read by the Fit To Shape context menu, to preview the fit without entering play mode. At runtime the shape comes from the cast instead.")]
    [SerializeField]
    private AoEPawnDefinition _previewPawn;

    /// <summary>
    /// Resolves the shape from what was cast and fits the visual to it.
    /// </summary>
    public void Fit(CasteablePawnData casteablePawnData) {
        AOEPawnShape shape = AOEPawnShape.Resolve(casteablePawnData.CasteablePawn, casteablePawnData.range);

        if (shape == null) {
            Debug.LogError($">>>{name}: {casteablePawnData.CasteablePawn} is not an AoEPawnDefinition with a shape, so the visual has nothing to fit to.");
            return;
        }

        Fit(shape);
    }

    /// <summary>
    /// The resolved entry point, for callers that already hold a shape.
    /// </summary>
    public void Fit(AOEPawnShape shape) {
        if (!HasUsableParts()) {
            return;
        }

        List<(LocalAxis axis, ShapeAxisFit fit)> governed = GetGovernedAxes();

        // At most one axis may distribute, because a single measurement budget cannot be split
        // across two axes; any number of axes may use Size.
        int distributedAxes = governed.Count(entry => entry.fit.Mode == AxisFitMode.Distribute);

        if (distributedAxes > 1) {
            Debug.LogError($">>>{name}: two axes are set to Distribute. Sharing one budget across two axes at once is a 2D layout this does not do.");
            return;
        }

        foreach ((LocalAxis axis, ShapeAxisFit fit) in governed) {
            float measurement = GetMeasurement(shape, fit.Follows);

            if (fit.Mode == AxisFitMode.Scale) {
                ScaleEveryPart((int)axis, measurement);
            }
            else {
                // The span start is only needed for Distribute, since Size never moves a part.
                DistributeParts((int)axis, measurement, GetSpanStart(shape, fit.Follows, measurement));
            }
        }
    }

    [ContextMenu("Fit To Shape")]
    private void FitToPreviewShape() {
        if (_previewPawn?.Shape == null) {
            Debug.LogError($">>>{name}: assign a preview pawn to fit against outside of play mode.");
            return;
        }

        Fit(_previewPawn.Shape);
    }

    /// <summary>
    /// Axes that are not governed are dropped here, so their scale and position are never touched.
    /// </summary>
    private List<(LocalAxis axis, ShapeAxisFit fit)> GetGovernedAxes() {
        return new List<(LocalAxis axis, ShapeAxisFit fit)> {
            (LocalAxis.X, _x),
            (LocalAxis.Y, _y),
            (LocalAxis.Z, _z)
        }
        .Where(entry => entry.fit.IsGoverned)
        .ToList();
    }

    /// <summary>
    /// The size the visual has to reach on its axis.
    /// </summary>
    private static float GetMeasurement(AOEPawnShape shape, ShapeDimension dimension) {
        switch (dimension) {
            case ShapeDimension.Lateral:
                return shape.GetLateralExtent();
            case ShapeDimension.Forward:
                return shape.GetForwardExtent();
            default:
                // A new dimension has to be added here, or fitting an axis that follows it throws.
                throw new ArgumentOutOfRangeException(nameof(dimension), dimension, null);
        }
    }

    /// <summary>
    /// Where the distributed parts start. A box anchored from the pawn forward
    /// starts at the pawn; anything else is centered on it.
    /// </summary>
    private static float GetSpanStart(AOEPawnShape shape, ShapeDimension dimension, float measurement) {
        // Only a forward box anchored at the pawn starts at zero. For example, a lateral extent of
        // 4 starts at -2 and runs to 2, while a forward travel of 4 runs from 0 to 4.
        bool measuresTravel = dimension == ShapeDimension.Forward
            && shape is BoxShape box
            && box.Anchor == ShapeAnchor.FromPawnToForward;

        return measuresTravel ? 0f : -measurement / 2f;
    }

    /// <summary>
    /// Sizes every non-ignored part to <paramref name="measurement"/>.
    ///
    /// Ignored parts keep their own size.
    /// </summary>
    private void ScaleEveryPart(int axis, float measurement) {
        foreach (ShapeVisualPart part in _parts.Where(candidate => candidate.Role != SpanRole.Ignore)) {
            ScalePart(part, axis, measurement);
        }
    }

    /// <summary>
    /// Stacks every non-ignored part along the axis, starting at
    /// <paramref name="spanStart"/> and sharing <paramref name="measurement"/>.
    ///
    /// The reserved parts keep their own size and the rest of the budget is
    /// shared between the ones that fill.
    ///
    /// Sizes are paid out first and every position after them. Each part is held
    /// from the one before it by <see cref="_spacing"/>.
    /// </summary>
    private void DistributeParts(int axis, float measurement, float spanStart) {
        List<ShapeVisualPart> active = _parts.Where(candidate => candidate.Role != SpanRole.Ignore).ToList();

        if (active.Count == 0) {
            return;
        }

        // Reserved parts are measured before any fill part is scaled, so the budget is split
        // against their current sizes.
        float reservedTotal = active
            .Where(candidate => candidate.Role == SpanRole.Reserve)
            .Sum(candidate => MeasureSize(candidate, axis));

        // The gaps count one fewer than the parts. For example, 3 parts with a spacing of 0.5 take
        // 1.
        float gapsTotal = _spacing * (active.Count - 1);

        // This can go negative when reserved parts and gaps exceed the measurement. The fill parts
        // are then clamped to zero below.
        float fillSpace = measurement - reservedTotal - gapsTotal;

        ShapeVisualPart[] growing = active.Where(candidate => candidate.Role == SpanRole.Fill).ToArray();

        if (growing.Length > 0) {
            if (fillSpace < 0f) {
                Debug.LogWarning($">>>{name}: the reserved parts already take {reservedTotal + gapsTotal:0.##} of the {measurement:0.##} the shape allows, so the parts meant to fill it collapse to nothing.");
            }

            // The leftover is split evenly. For example, a measurement of 10 with 2 reserved and 1
            // of gaps leaves 7, so each of two fill parts gets 3.5.
            float targetSize = Mathf.Max(fillSpace, 0f) / growing.Length;

            foreach (ShapeVisualPart part in growing) {
                ScalePart(part, axis, targetSize);
            }
        }

        // Positions are read again after scaling, so each part is placed by its new size and not
        // the size it had before.
        float start = spanStart;

        foreach (ShapeVisualPart part in active) {
            // A part whose size on this axis is reduced by its offset is placed by that reduced
            // size.
            float targetSize = MeasureSize(part, axis);

            // Each part is centred half its size past the running start. Reserved and fill parts
            // both move, and only ignored parts stay in place.
            MovePart(part, axis, start + targetSize / 2f);

            start += targetSize + _spacing;
        }
    }

    /// <summary>
    /// Resizes the part along <paramref name="axis"/> so its size is
    /// <paramref name="targetSize"/>, less whatever <see cref="ShapeVisualPart.Offset"/>
    /// takes out of it on that axis.
    ///
    /// The current size on the axis is measured and multiplied, rather than
    /// assuming the mesh is unit sized.
    /// </summary>
    private void ScalePart(ShapeVisualPart part, int axis, float targetSize) {
        float current = MeasureSize(part, axis);

        // A zero size cannot be multiplied up to a target, and dividing by it would give an
        // infinite scale.
        if (current <= Mathf.Epsilon) {
            Debug.LogWarning($">>>{name}: {part.Target.name} measures nothing along the axis it is fitted on, so it cannot be sized to {targetSize:0.##}.");
            return;
        }

        // The offset is taken off the target size, and the result never drops below zero. For
        // example, a target of 5 with an offset of 1 on this axis sizes the part to 4.
        float fitSize = Mathf.Max(targetSize - part.Offset[axis], 0f);

        Vector3 scale = part.Target.localScale;
        // The scale is multiplied and not set, so a non-unit mesh still ends up at the target
        // size.
        scale[axis] *= fitSize / current;

        part.Target.localScale = scale;
    }

    /// <summary>
    /// Moves the part along <paramref name="axis"/> so its local center lands
    /// on <paramref name="targetCenter"/>. Only that coordinate is touched.
    /// </summary>
    private void MovePart(ShapeVisualPart part, int axis, float targetCenter) {
        // The position is worked in this visual's local space, so the other two coordinates keep
        // their values exactly.
        Vector3 localPosition = transform.InverseTransformPoint(part.Target.position);
        // The move is relative to the measured centre, so a renderer whose bounds are off its
        // pivot still centres correctly.
        localPosition[axis] += targetCenter - GetLocalCenter(part)[axis];

        part.Target.position = transform.TransformPoint(localPosition);
    }

    /// <summary>
    /// The renderer space mapped into this visual's local space. Composing at
    /// Matrix4x4 level handles rotation and non-uniform scale between the two.
    /// </summary>
    private Matrix4x4 GetLocalMatrix(Renderer rendererForMeasurement) {
        // This is the renderer's local-to-world transform followed by this object's world-to-local
        // transform.
        return transform.worldToLocalMatrix * rendererForMeasurement.transform.localToWorldMatrix;
    }

    /// <summary>
    /// The part's current center in the visual's local space.
    /// </summary>
    private Vector3 GetLocalCenter(ShapeVisualPart part) {
        if (part.Source == SizeSource.LocalScale) {
            return transform.InverseTransformPoint(part.Target.position);
        }

        Matrix4x4 local = GetLocalMatrix(part.Measured);

        return local.MultiplyPoint3x4(part.Measured.localBounds.center);
    }

    /// <summary>
    /// The part's current extent along <paramref name="axis"/> in local space: the
    /// matching component of its own scale, or the projection of its oriented bounds
    /// onto the axis – the sum of absolute projections of the local box extents.
    /// </summary>
    private float MeasureSize(ShapeVisualPart part, int axis) {
        if (part.Source == SizeSource.LocalScale) {
            return part.Target.localScale[axis];
        }

        Matrix4x4 local = GetLocalMatrix(part.Measured);
        Vector3 extents = part.Measured.localBounds.extents;

        // Each local half-extent is weighted by the absolute matrix entry for that axis. Scale and
        // rotation between the two spaces are therefore both counted.
        return 2f * (Mathf.Abs(local[axis, 0]) * extents.x
            + Mathf.Abs(local[axis, 1]) * extents.y
            + Mathf.Abs(local[axis, 2]) * extents.z);
    }

    /// <summary>
    /// Checks the parts up front, so a broken reference is one error rather than a
    /// null reference out of a measurement. A rotation relative to the pawn is
    /// reported, not corrected.
    /// </summary>
    private bool HasUsableParts() {
        foreach (ShapeVisualPart part in _parts) {
            if (!part.IsComplete) {
                Debug.LogError($">>>{name}: a visual part is missing its target, or the renderer its {SizeSource.RendererBounds} source measures, so the visual cannot be fitted.");

                return false;
            }

            // This is the angle of the part relative to this transform, so a visual that is
            // rotated as a whole is not flagged.
            float misalignment = Quaternion.Angle(
                Quaternion.Inverse(transform.rotation) * part.Target.rotation,
                Quaternion.identity
            );

            // A misaligned part only produces a warning, and fitting still goes ahead.
            if (misalignment > ROTATION_TOLERANCE_DEGREES) {
                Debug.LogWarning($">>>{name}: {part.Target.name} is rotated relative to the pawn, so the axis it is measured on is not the axis it is scaled on.");
            }
        }

        return true;
    }
}
