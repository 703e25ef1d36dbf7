/*
 * Holds one tooltip's placement settings. The offset is in 1920x1080 reference pixels. The width
 * applies when the size fitter does not size horizontally. Further fields choose above or below
 * and the horizontal fit mode. The hidden verticalDistance field remains only so older serialized
 * data still loads; TooltipTrigger.OnValidate moves it into offset.y.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TooltipConfiguration
{
    /// <summary>
    /// By default the tooltip sits 45 reference pixels from the anchor, and Tooltip negates the y
    /// offset when displayAbove is false.
    /// </summary>
    public Vector2 offset = new Vector2(0, 45f);
    /// <summary>
    /// Tooltip applies this width only when the fitter's horizontal mode is Unconstrained.
    /// </summary>
    public float textWidth = 300f;

    public bool displayAbove = true;
    public ContentSizeFitter.FitMode horizontalFitMode;

    [HideInInspector, System.Obsolete("Use offset", false)] [SerializeField] public float verticalDistance;

    public TooltipConfiguration() {}

    public TooltipConfiguration(Vector2 offset, float textWidth, bool displayAbove, ContentSizeFitter.FitMode horizontalFitMode)
    {
        this.offset = offset;
        this.textWidth = textWidth;
        this.displayAbove = displayAbove;
        this.horizontalFitMode = horizontalFitMode;
    }

    [System.Obsolete("Use Vector2 offset instead of vertical distance")]
    public TooltipConfiguration(float verticalDistance, float textWidth, bool displayAbove, ContentSizeFitter.FitMode horizontalFitMode)
    {
        // The legacy distance maps to a purely vertical offset, (0, distance).
        this.offset = new Vector2(0, verticalDistance);
        this.textWidth = textWidth;
        this.displayAbove = displayAbove;
        this.horizontalFitMode = horizontalFitMode;
    }
}
