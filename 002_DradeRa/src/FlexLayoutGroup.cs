using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A CSS-style flex layout, packaged as a Unity UI layout group so it works with any ScrollRect,
/// Canvas or plain RectTransform.
///
///  - Measurement is Unity's own: ILayoutElement.minWidth/preferredWidth via LayoutUtility, computed
///    bottom-up by LayoutRebuilder (children may carry a <see cref="FlexItem"/> or any other ILayoutElement).
///  - Placement is done in the group's local space through SetChildAlongAxis.
///  - The children's FlexItem components are cached during measure and the flex pass runs at
///    SetLayoutHorizontal/Vertical time.
/// </summary>
[AddComponentMenu("Layout/Flex Layout Group")]
public class FlexLayoutGroup : LayoutGroup
{
    /// <summary>Main axis of the group — the axis its children are laid out (flex-direction).</summary>
    public enum Direction
    {
        Row,   // children placed horizontally, left to right
        Column // children placed vertically, top to bottom (standard UI orientation)
    }

    [SerializeField] private Direction _direction = Direction.Column;
    [SerializeField] private float _spacing = 0f;
    [SerializeField] private bool _reverseArrangement = false;

    public Direction LayoutDirection
    {
        get => _direction;
        // SetProperty marks the group dirty only when the value actually changes.
        set => SetProperty(ref _direction, value);
    }

    public float Spacing
    {
        get => _spacing;
        set => SetProperty(ref _spacing, value);
    }

    public bool ReverseArrangement
    {
        get => _reverseArrangement;
        set => SetProperty(ref _reverseArrangement, value);
    }

    /// <summary>The layout's main axis: 0 = width (horizontal), 1 = height (vertical).</summary>
    public int MainAxis => _direction == Direction.Row ? 0 : 1;

    /// <summary>The layout's cross (perpendicular) axis: 0 = width, 1 = height.</summary>
    public int CrossAxis => _direction == Direction.Row ? 1 : 0;

    /// <summary>The active (non-ignored) children that are part of the flex layout.</summary>
    public IReadOnlyList<RectTransform> LayoutChildren => rectChildren;

    // FlexItem lookups cached during CalculateLayoutInputHorizontal, plus scratch buffers for the main-axis pass.
    private readonly Dictionary<RectTransform, FlexItem> _itemCache = new Dictionary<RectTransform, FlexItem>();
    /// <summary>
    /// Parallel per-child arrays indexed like rectChildren; they are reused between rebuilds and
    /// only reallocated when the child count grows.
    /// </summary>
    private float[] _basis, _min, _max, _grow, _shrink, _size;
    private bool[] _frozen;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        // The cache is filled in the horizontal input pass because Unity runs it first, before the
        // vertical pass and both SetLayout calls read it.
        RebuildItemCache();
        CalcAxisInput(0);
    }

    public override void CalculateLayoutInputVertical()
    {
        CalcAxisInput(1);
    }

    public override void SetLayoutHorizontal()
    {
        if (MainAxis == 0)
        {
            ResolveMainAxis(0);
        }
        else
        {
            PlaceCrossAxis(0);
        }
    }

    public override void SetLayoutVertical()
    {
        if (MainAxis == 1)
        {
            ResolveMainAxis(1);
        }
        else
        {
            PlaceCrossAxis(1);
        }
    }

    private void RebuildItemCache()
    {
        _itemCache.Clear();

        List<RectTransform> children = rectChildren;
        for (int i = 0; i < children.Count; i++)
        {
            // A null entry is stored for children without a FlexItem so later lookups skip
            // GetComponent and fall back to the defaults.
            _itemCache[children[i]] = children[i].GetComponent<FlexItem>();
        }
    }

    /// <summary>Returns the child's <see cref="FlexItem"/>, resolving and caching it on demand when it is not cached yet.</summary>
    private FlexItem ItemFor(RectTransform rt)
    {
        if (_itemCache.TryGetValue(rt, out FlexItem item))
        {
            return item;
        }

        // Reached for a child that was not in rectChildren at the last horizontal input pass.
        item = rt.GetComponent<FlexItem>();
        _itemCache[rt] = item;
        return item;
    }

    /// <summary>Main-axis sizing of one child: basis, min, max, grow and shrink, with the basis clamped to [min, max].</summary>
    private void GetMainSizing(RectTransform child, int axis, out float basis, out float min, out float max, out float grow, out float shrink)
    {
        FlexItem item = ItemFor(child);
        if (item == null)
        {
            // Without a FlexItem the child starts at 0 and takes space only through grow, clamped
            // up to its content minimum.
            basis = 0f;
            min = LayoutUtility.GetMinSize(child, axis);
            max = float.PositiveInfinity;
            grow = 1f;
            shrink = 1f;
        }
        else
        {
            basis = item.BasisMode == FlexItem.SizeMode.Fixed
                ? Mathf.Max(0f, item.Basis)
                : LayoutUtility.GetPreferredSize(child, axis);

            // -1 means "derive from the child's content" (ILayoutElement.minHeight/minWidth).
            min = item.MinMain < 0f ? LayoutUtility.GetMinSize(child, axis) : item.MinMain;
            max = item.MaxMain;

            grow = Mathf.Max(0f, item.Grow);
            shrink = Mathf.Max(0f, item.Shrink);
        }

        if (max < min)
        {
            // A max below min is raised to min, so min wins; e.g. min 80, max 50 gives a fixed
            // size of 80.
            max = min;
        }

        // Clamping the basis here means the distribution loop starts from a size already within
        // bounds.
        basis = Mathf.Clamp(basis, min, max);
    }

    /// <summary>Cross-axis sizing of one child: preferred size, min, max.</summary>
    private void GetCrossSizing(RectTransform child, int axis, out float pref, out float min, out float max, out bool stretch)
    {
        FlexItem item = ItemFor(child);
        if (item == null)
        {
            stretch = true;
            min = LayoutUtility.GetMinSize(child, axis);
            max = float.PositiveInfinity;
            pref = LayoutUtility.GetPreferredSize(child, axis);
        }
        else
        {
            stretch = item.CrossMode == FlexItem.CrossFit.Stretch;

            // -1 means "derive from the child's content".
            min = item.MinCross < 0f ? LayoutUtility.GetMinSize(child, axis) : item.MinCross;
            max = item.MaxCross;

            // Any CrossBasis of 0 or more is used as is; only a negative value falls back to the
            // content preferred size.
            pref = item.CrossBasis >= 0f ? item.CrossBasis : LayoutUtility.GetPreferredSize(child, axis);
        }

        if (max < min)
        {
            max = min;
        }
    }

    /// <summary>Sums children along an axis for LayoutGroup.SetLayoutInputForAxis (used by nested layout parents).</summary>
    private void CalcAxisInput(int axis)
    {
        List<RectTransform> children = rectChildren;
        int count = children.Count;

        if (axis == MainAxis)
        {
            float padding = axis == 0 ? this.padding.horizontal : this.padding.vertical;
            // Spacing lies only between children: 4 children at spacing 10 add 30, and one or none
            // adds 0.
            float spacingTotal = count > 1 ? _spacing * (count - 1) : 0f;

            float minSum = 0f, basisSum = 0f;
            bool anyGrow = false;
            for (int i = 0; i < count; i++)
            {
                GetMainSizing(children[i], axis, out float basis, out float min, out _, out float grow, out _);
                minSum += min;
                basisSum += basis;
                if (grow > 0f)
                {
                    anyGrow = true;
                }
            }

            float minimum = padding + spacingTotal + minSum;
            // Preferred is never below minimum, even when the bases sum to less than the minimums.
            float preferred = Mathf.Max(minimum, padding + spacingTotal + basisSum);
            // A flexible size of 1 tells a parent layout that this group can take extra space when
            // any child can grow.
            SetLayoutInputForAxis(minimum, preferred, anyGrow ? 1f : 0f, axis);
        }
        else
        {
            float padding = axis == 0 ? this.padding.horizontal : this.padding.vertical;

            float minMax = 0f, prefMax = 0f;
            bool anyStretch = false;
            for (int i = 0; i < count; i++)
            {
                GetCrossSizing(children[i], axis, out float pref, out float min, out float max, out bool stretch);
                minMax = Mathf.Max(minMax, min);
                // Each child's preferred size is clamped to its own bounds before taking the
                // largest, matching what PlaceCrossAxis would give it.
                prefMax = Mathf.Max(prefMax, Mathf.Clamp(pref, min, max));
                if (stretch)
                {
                    anyStretch = true;
                }
            }

            float minimum = padding + minMax;
            float preferred = Mathf.Max(minimum, padding + prefMax);
            SetLayoutInputForAxis(minimum, preferred, anyStretch ? 1f : 0f, axis);
        }
    }

    /// <summary>Makes sure the scratch buffers can hold n children.</summary>
    private void EnsureScratch(int n)
    {
        // Buffers only grow, so a larger array from an earlier frame is reused and entries past
        // count are ignored.
        if (_size != null && _size.Length >= n)
        {
            return;
        }

        _basis = new float[n];
        _min = new float[n];
        _max = new float[n];
        _grow = new float[n];
        _shrink = new float[n];
        _size = new float[n];
        _frozen = new bool[n];
    }

    /// <summary>Resolves the flex main-axis pass: grow/shrink distribution, then per-child placement.</summary>
    private void ResolveMainAxis(int axis)
    {
        List<RectTransform> children = rectChildren;
        int count = children.Count;
        if (count == 0)
        {
            return;
        }

        EnsureScratch(count);

        float padding = axis == 0 ? this.padding.left : this.padding.top;
        float paddingTotal = axis == 0 ? this.padding.horizontal : this.padding.vertical;
        // Can be negative when padding exceeds the rect; the shrink pass then presses children
        // toward their minimums.
        float available = rectTransform.rect.size[axis] - paddingTotal;
        float spacingTotal = count > 1 ? _spacing * (count - 1) : 0f;
        float target = available - spacingTotal;

        for (int i = 0; i < count; i++)
        {
            GetMainSizing(children[i], axis, out _basis[i], out _min[i], out _max[i], out _grow[i], out _shrink[i]);
            _size[i] = _basis[i];
            _frozen[i] = false;
        }

        // Iteratively distribute free space: each pass grows or shrinks the unfrozen items proportionally to
        // their grow (or basis*shrink) factor and freezes every item that hits its min/max bound. When no item
        // hits a bound, the remaining space is applied to all unfrozen items and the loop ends.
        for (int pass = 0; pass <= count; pass++)
        {
            float used = 0f;
            for (int i = 0; i < count; i++)
            {
                used += _size[i];
            }

            float freeSpace = target - used;
            // A 0.01 tolerance stops the loop from chasing float rounding error.
            if (Mathf.Abs(freeSpace) < 0.01f)
            {
                break; // settled
            }

            bool positive = freeSpace > 0f;

            // Sum the factors of every item NOT already frozen at its bound.
            float factorTotal = 0f;
            for (int i = 0; i < count; i++)
            {
                if (_frozen[i])
                {
                    continue;
                }

                // Shrink is weighted by basis as in CSS: with bases 100 and 300 at shrink 1 and 40
                // overflow, they lose 10 and 30.
                factorTotal += positive ? _grow[i] : _shrink[i] * _basis[i];
            }

            if (factorTotal <= 0f)
            {
                // Nothing can absorb the space, e.g. all grow 0 with spare room; the children keep
                // their sizes and overflow or leave a gap.
                break;
            }

            bool changed = false;
            for (int i = 0; i < count; i++)
            {
                if (_frozen[i])
                {
                    continue;
                }

                float factor = positive ? _grow[i] : _shrink[i] * _basis[i];
                if (factor <= 0f)
                {
                    continue;
                }

                float proposed = _size[i] + freeSpace * (factor / factorTotal);
                float clamped = Mathf.Clamp(proposed, _min[i], _max[i]);
                // Items that stay in bounds are not resized here, so this pass only locks the
                // violators at their bounds before the space is spread again.
                if (Mathf.Approximately(clamped, proposed))
                {
                    continue; // within bounds; sized once no item hits a bound
                }

                _size[i] = clamped;
                _frozen[i] = true;
                changed = true;
            }

            if (!changed)
            {
                for (int i = 0; i < count; i++)
                {
                    if (_frozen[i])
                    {
                        continue;
                    }

                    float factor = positive ? _grow[i] : _shrink[i] * _basis[i];
                    if (factor <= 0f)
                    {
                        continue;
                    }

                    // Clamped again as a guard against rounding pushing a size just past a bound.
                    _size[i] = Mathf.Clamp(_size[i] + freeSpace * (factor / factorTotal), _min[i], _max[i]);
                }
                break;
            }
        }

        // Leftover free space after grow/shrink — used to align the whole run of children along the axis.
        float totalSize = 0f;
        for (int i = 0; i < count; i++)
        {
            totalSize += _size[i];
        }

        float remaining = target - totalSize;
        // Only spare space is used for alignment; on overflow the run starts at the padding edge
        // and spills past the far end.
        float cursor = padding + Mathf.Max(0f, remaining) * AlignFactor(axis);

        for (int step = 0; step < count; step++)
        {
            // Reverse changes the placement order only; each child keeps the size resolved for its
            // own index.
            int i = _reverseArrangement ? count - 1 - step : step;
            float start = cursor;
            cursor += _size[i];

            // Rounding the edges (not the extent) keeps adjacent children seamless.
            int aligned = Mathf.RoundToInt(start);
            int alignedEnd = Mathf.RoundToInt(cursor);
            // E.g. edges 10.4 and 20.6 round to 10 and 21, width 11; the next child starts exactly
            // at 21 plus spacing.
            SetChildAlongAxis(children[i], axis, aligned, Mathf.Max(0, alignedEnd - aligned));

            cursor += _spacing;
        }
    }

    private void PlaceCrossAxis(int axis)
    {
        List<RectTransform> children = rectChildren;
        int count = children.Count;
        if (count == 0)
        {
            return;
        }

        float padding = axis == 0 ? this.padding.left : this.padding.top;
        float paddingTotal = axis == 0 ? this.padding.horizontal : this.padding.vertical;
        float available = rectTransform.rect.size[axis] - paddingTotal;
        float alignFactor = AlignFactor(axis);

        for (int i = 0; i < count; i++)
        {
            GetCrossSizing(children[i], axis, out float pref, out float min, out float max, out bool stretch);
            // A stretched child fills the available cross extent, but min and max still win over
            // it.
            float size = stretch ? Mathf.Clamp(available, min, max) : Mathf.Clamp(pref, min, max);

            float offset = padding + (available - size) * alignFactor;
            SetChildAlongAxis(children[i], axis, offset, size);
        }
    }

    /// <summary>childAlignment maps onto which edge/center of an axis a lone child sits (matches HorizontalOrVerticalLayoutGroup).</summary>
    private float AlignFactor(int axis)
    {
        int alignment = (int)childAlignment;
        // TextAnchor runs Upper/Middle/Lower rows of Left/Center/Right, so % 3 picks the column
        // and / 3 the row; e.g. MiddleRight (5) gives 1 horizontally and 0.5 vertically.
        return (axis == 0 ? alignment % 3 : alignment / 3) * 0.5f;
    }
}
