using UnityEngine;

/// <summary>
/// How one axis of an area's visual follows the shape's measurements.
/// </summary>
[System.Serializable]
public class ShapeAxisFit
{
    /// <summary>
    /// Which of the shape's measurements this axis follows. None leaves the axis as the artist authored it.
    /// </summary>
    [SerializeField, Tooltip("Which of the shape's measurements this axis follows. None leaves the axis as the artist authored it.")] private ShapeDimension _follows;

    /// <summary>
    /// Scale: every part spans the whole measurement, side by side. Distribute: the parts share it in list
    /// order and get stacked along the axis.
    /// </summary>
    [SerializeField, Tooltip("Scale: every part spans the whole measurement, side by side. Distribute: the parts share it in list order and get stacked along the axis.")] private AxisFitMode _mode;

    public ShapeDimension Follows => _follows;
    public AxisFitMode Mode => _mode;
    /// <summary>
    /// Only axes that follow a measurement are fitted; None leaves the authored scale.
    /// </summary>
    public bool IsGoverned => _follows != ShapeDimension.None;
}
