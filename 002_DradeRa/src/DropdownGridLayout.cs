using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Arranges a dropdown panel's children in a grid: the first few children are full-width ("header")
/// rows, the rest are square cells packed left to right.
/// </summary>
[AddComponentMenu("Layout/Dropdown Grid Layout")]
public class DropdownGridLayout : LayoutGroup
{
    public int fullWidthRows = 1;      // Leading children laid out one per row at full width
    public float rowHeight = 34f;      // Height of each full-width row
    public Vector2 cellSize = new Vector2(40f, 40f); // Size of the grid cells
    public float spacing = 4f;         // Gap between rows and cells

    int HeaderCount => Mathf.Min(fullWidthRows, rectChildren.Count);

    /// <summary>
    /// One spacing is added back because n cells have only n-1 gaps; e.g. width 180, no padding,
    /// cells 40, spacing 4 gives (184)/44 = 4 columns.
    /// </summary>
    int Columns => Mathf.Max(1, Mathf.FloorToInt(
        (rectTransform.rect.width - padding.horizontal + spacing) / (cellSize.x + spacing)));

    float Height
    {
        get
        {
            var rowCount = HeaderCount;
            // With header rows only, this is zero cell rows; e.g. 9 children, 1 header, 4 columns
            // gives ceil(8/4) = 2.
            var cellRows = Mathf.CeilToInt((float)(rectChildren.Count - rowCount) / Columns);
            // Gaps sit between rows only, so a list with no rows gets padding alone rather than a
            // negative spacing.
            return padding.vertical + rowCount * rowHeight + cellRows * cellSize.y +
                   Mathf.Max(0, rowCount + cellRows - 1) * spacing;
        }
    }

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        // Minimum and preferred width are one cell plus padding; the flexible value -1 leaves
        // flexible width unset.
        SetLayoutInputForAxis(padding.horizontal + cellSize.x, padding.horizontal + cellSize.x, -1f, 0);
    }

    public override void CalculateLayoutInputVertical() => SetLayoutInputForAxis(Height, Height, -1f, 1);
    public override void SetLayoutHorizontal() => Arrange(0);

    public override void SetLayoutVertical()
    {
        Arrange(1);
        // Runs after the vertical pass so Height reflects the final child count and width.
        FitList();
    }

    // Places the header rows (full width, stacked) and centers the cells on the given axis.
    private void Arrange(int axis)
    {
        var headers = HeaderCount;
        var columns = Columns;
        var cellCount = rectChildren.Count - headers;
        var availableWidth = rectTransform.rect.width - padding.horizontal;

        // Clamping to at least 1 keeps the centering maths valid with no cells, and a single short
        // row is centered on its real width.
        var cellColumns = Mathf.Clamp(cellCount, 1, columns);
        // E.g. available 180, three cells of 40 with spacing 4: (180 - 120 - 8) / 2 = 26 from the
        // left edge.
        var cellsStart = padding.left + (availableWidth - cellColumns * cellSize.x - (cellColumns - 1) * spacing) / 2f;
        var cellsTop = padding.top + headers * (rowHeight + spacing);

        for (var i = 0; i < rectChildren.Count; i++)
        {
            var child = rectChildren[i];

            if (i < headers) // Full width row
            {
                if (axis == 0) SetChildAlongAxis(child, 0, padding.left, availableWidth);
                else SetChildAlongAxis(child, 1, padding.top + i * (rowHeight + spacing), rowHeight);
            }
            else // Grid cell
            {
                var index = i - headers;

                if (axis == 0) SetChildAlongAxis(child, 0, cellsStart + (index % columns) * (cellSize.x + spacing), cellSize.x);
                else SetChildAlongAxis(child, 1,  cellsTop + (index / columns) * (cellSize.y + spacing), cellSize.y);
            }
        }
    }

    // Shrinks the scroll area's height when content is smaller
    private void FitList()
    {
        var scroll = GetComponentInParent<ScrollRect>();
        // Only shrinks when this object is the scroll content, so other layouts under a ScrollRect
        // are left alone.
        if (scroll == null || scroll.viewport == null || scroll.content != rectTransform)
            return;

        var unusedHeight = scroll.viewport.rect.height - Height;
        // The 0.5 px threshold avoids shrinking for rounding noise; the scroll rect only ever gets
        // shorter here.
        if (unusedHeight > 0.5f)
            ((RectTransform)scroll.transform).sizeDelta -= new Vector2(0f, unusedHeight);
    }
}
