using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Per-child flex sizing props, used together with FlexLayoutGroup. Optional: a child without a
/// FlexItem starts at basis 0 with its content minimum size, grow 1, shrink 1 and a stretch cross fit.
///
/// Any change re-triggers the layout of the parent FlexLayoutGroup.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[DisallowMultipleComponent]
[AddComponentMenu("Layout/Flex Item")]
public class FlexItem : UIBehaviour
{
    /// <summary>How an item's starting size (its flex basis) is measured.</summary>
    public enum SizeMode
    {
        Auto,  // start from the child's content size (ILayoutElement.preferredWidth/Height)
        Fixed  // start from the Basis value
    }

    /// <summary>How an item is sized on its cross (perpendicular) axis.</summary>
    public enum CrossFit
    {
        Stretch, // fill the parent's cross extent (CSS align-items: stretch)
        Fixed    // use the cross-axis size (CrossBasis if set, otherwise the content preferred size)
    }

    [Header("Main axis (the group's layout direction)")]
    [Tooltip("Auto = start from the child's content size. Fixed = start from the Basis value below (use Basis 0 for a pure proportional fill, i.e. size is driven entirely by Grow).")]
    [SerializeField] private SizeMode _basisMode = SizeMode.Fixed;
    [Tooltip("Starting size along the main axis when Basis Mode is Fixed. 0 = fill proportionally by Grow.")]
    [SerializeField] private float _basis;
    [Tooltip("Minimum main-axis size. -1 = derive from the child's content (LayoutUtility.GetMinSize).")]
    [SerializeField] private float _minMain = -1f;
    [Tooltip("Maximum main-axis size. Infinity = no maximum.")]
    [SerializeField] private float _maxMain = float.PositiveInfinity;
    [Tooltip("Share of leftover space this element absorbs (CSS flex-grow). 0 = never grows.")]
    [SerializeField] private float _grow = 1f;
    [Tooltip("Share of overflow this element gives up (CSS flex-shrink). 0 = never shrinks.")]
    [SerializeField] private float _shrink = 1f;

    [Header("Cross axis")]
    [SerializeField] private CrossFit _crossMode = CrossFit.Stretch;
    [Tooltip("Cross-axis size when Cross Mode is Fixed. -1 = use content preferred size.")]
    [SerializeField] private float _crossBasis = -1f;
    [Tooltip("Minimum cross-axis size. -1 = derive from the child's content.")]
    [SerializeField] private float _minCross = -1f;
    [Tooltip("Maximum cross-axis size. Infinity = no maximum.")]
    [SerializeField] private float _maxCross = float.PositiveInfinity;

    public SizeMode BasisMode
    {
        get => _basisMode;
        set { _basisMode = value; MarkParentForRebuild(); }
    }

    public float Basis
    {
        get => _basis;
        // Negative values are clamped to 0 so the flex pass never sees a negative starting size;
        // MinMain and MaxMain are stored unclamped.
        set { _basis = Mathf.Max(0f, value); MarkParentForRebuild(); }
    }

    public float MinMain
    {
        get => _minMain;
        set { _minMain = value; MarkParentForRebuild(); }
    }

    public float MaxMain
    {
        get => _maxMain;
        set { _maxMain = value; MarkParentForRebuild(); }
    }

    public float Grow
    {
        get => _grow;
        // Clamped at 0 because the grow factor is summed across items; a negative share could
        // cancel another item's share or make the total zero.
        set { _grow = Mathf.Max(0f, value); MarkParentForRebuild(); }
    }

    public float Shrink
    {
        get => _shrink;
        // Shrink is weighted by basis in the flex pass, so an item with Basis 0 never shrinks
        // whatever this value is.
        set { _shrink = Mathf.Max(0f, value); MarkParentForRebuild(); }
    }

    public CrossFit CrossMode
    {
        get => _crossMode;
        set { _crossMode = value; MarkParentForRebuild(); }
    }

    public float CrossBasis
    {
        get => _crossBasis;
        set { _crossBasis = value; MarkParentForRebuild(); }
    }

    public float MinCross
    {
        get => _minCross;
        set { _minCross = value; MarkParentForRebuild(); }
    }

    public float MaxCross
    {
        get => _maxCross;
        set { _maxCross = value; MarkParentForRebuild(); }
    }

    /// <summary>Marks the parent RectTransform's layout for rebuild.</summary>
    public void MarkParentForRebuild()
    {
        // A FlexItem under a non-RectTransform parent has no layout to dirty, so setters and
        // lifecycle calls do nothing there.
        if (transform.parent is RectTransform parentRect)
        {
            LayoutRebuilder.MarkLayoutForRebuild(parentRect);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        MarkParentForRebuild();
    }

    protected override void OnDisable()
    {
        // Marked before base.OnDisable so the parent is still reachable and drops this item's
        // sizing on its next rebuild.
        MarkParentForRebuild();
        base.OnDisable();
    }

    protected override void OnTransformParentChanged()
    {
        base.OnTransformParentChanged();
        // The new parent is marked here; the old parent is not, so it only relayouts when
        // something else dirties it.
        MarkParentForRebuild();
    }

    protected override void OnDidApplyAnimationProperties()
    {
        base.OnDidApplyAnimationProperties();
        // Animated fields bypass the property setters, so the rebuild has to be requested after
        // animation writes them.
        MarkParentForRebuild();
    }
}
