using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Marks a child as a cell of FlexGridLayout and lets it span several tracks.
///
/// Optional: a child with no FlexGridCell auto-flows as a 1x1 cell in placement order,
/// left to right, wrapping by the number of columns. A child with a cell (or just spans
/// set, with no explicit position) also auto-flows. Set an explicit Column/Row on a
/// cell to pin it to an exact track.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
[AddComponentMenu("Layout/Flex Grid Cell")]
public class FlexGridCell : UIBehaviour
{
    /// <summary>
    /// Negative values mean auto-flow. A cell is pinned only when both Column and Row are 0 or
    /// more.
    /// </summary>
    [SerializeField]
    [Tooltip("Explicit column index (0-based). -1 = auto-flow.")]
    private int _column = -1;

    [Tooltip("Explicit row index (0-based). -1 = auto-flow.")]
    [SerializeField] private int _row = -1;

    [Tooltip("How many columns this cell spans.")]
    [SerializeField] private int _columnSpan = 1;

    [Tooltip("How many rows this cell spans.")]
    [SerializeField] private int _rowSpan = 1;

    [SerializeField]
    [Tooltip("Grow this cell to absorb the empty cells next to it (to the right and below), without overlapping other children. Use this to pick which child fills leftover grid space.")]
    private bool _fill;

    #region Properties

    /// <summary>Explicit start column (0-based); -1 for auto-flow.</summary>
    public int Column { get => _column; set { _column = value; MarkParentForRebuild(); } }

    /// <summary>Explicit start row (0-based); -1 for auto-flow.</summary>
    public int Row { get => _row; set { _row = value; MarkParentForRebuild(); } }

    /// <summary>How many columns this cell spans.</summary>
    public int ColumnSpan { get => Mathf.Max(1, _columnSpan); set { _columnSpan = Mathf.Max(1, value); MarkParentForRebuild(); } }

    /// <summary>How many rows this cell spans.</summary>
    public int RowSpan { get => Mathf.Max(1, _rowSpan); set { _rowSpan = Mathf.Max(1, value); MarkParentForRebuild(); } }

    /// <summary>Ask the solver to grow this cell into the empty cells around it.</summary>
    public bool Fill { get => _fill; set { _fill = value; MarkParentForRebuild(); } }

    #endregion
    /// <summary>
    /// Every property setter and lifecycle change calls this, so the parent grid lays itself out
    /// again.
    /// </summary>
    public void MarkParentForRebuild()
    {
        RectTransform parent = transform.parent as RectTransform;
        if (parent != null)
            LayoutRebuilder.MarkLayoutForRebuild(parent);
    }

    protected override void OnEnable() { base.OnEnable(); MarkParentForRebuild(); }
    /// <summary>
    /// Marks before base.OnDisable so the parent is rebuilt while this component is still in a
    /// valid state.
    /// </summary>
    protected override void OnDisable() { MarkParentForRebuild(); base.OnDisable(); }
    protected override void OnTransformParentChanged() { base.OnTransformParentChanged(); MarkParentForRebuild(); }
}

/// <summary>
/// Two-axis layout with CSS-Grid-like sizing: define columns and rows as tracks
/// (min, weight, max), optionally read the solved sizes.
///
/// Children with no explicit cell auto-flow in placement order, left to right,
/// wrapping by the number of columns - so a plain grid needs only the track
/// definitions (e.g. 4 columns, then just drop items in; they fill 4 per row).
/// A FlexGridCell pins an item to an exact cell and lets it span several tracks.
///
/// Sizing, per axis, after padding and gaps are removed:
///   1. every track takes its min;
///   2. leftover space goes to tracks in proportion to their weight, capped at max
///      (tracks that hit their cap are frozen and the rest share the remainder again).
/// The solved sizes and offsets are stored, so nested scroll content can be sized to
/// the real grid instead of guessed.
/// </summary>
[AddComponentMenu("Layout/Flex Grid Layout")]
public class FlexGridLayout : LayoutGroup
{
    /// <summary>One axis of the grid.</summary>
    [System.Serializable]
    public class GridTrack
    {
        [Tooltip("Minimum size in pixels.")]
        public float min = 0f;

        [Tooltip("Proportional share of the axis this track takes (CSS 'fr').")]
        public float weight = 1f;

        [Tooltip("Maximum size in pixels. Infinity = no maximum.")]
        public float max = float.PositiveInfinity;

        public GridTrack() { }
        public GridTrack(float w) { weight = w; }
    }

    [SerializeField]
    private List<GridTrack> _columns = new List<GridTrack> { new GridTrack(), new GridTrack() };

    [SerializeField]
    private List<GridTrack> _rows = new List<GridTrack> { new GridTrack(), new GridTrack() };

    [SerializeField] private float _columnGap = 4f;
    [SerializeField] private float _rowGap = 4f;
    [SerializeField] private bool _stretchLastToFill = false;

    private float[] _colSize, _colPos, _rowSize, _rowPos;
    private Cell[] _cells;
    private bool[] _frozen, _occ;
    private readonly List<GridTrack> _colsWork = new List<GridTrack>();
    private readonly List<GridTrack> _rowsWork = new List<GridTrack>();
    /// <summary>
    /// Shared placeholder used when columns are missing, or when rows are needed beyond the defined
    /// ones. It has min 0, weight 1 and no max.
    /// </summary>
    private static readonly GridTrack ImplicitTrack = new GridTrack();

    #region Properties

    /// <summary>Defined columns.</summary>
    public List<GridTrack> Columns { get => _columns; }

    /// <summary>Defined rows.</summary>
    public List<GridTrack> Rows { get => _rows; }

    /// <summary>Gap between columns, pixels.</summary>
    public float ColumnGap { get => _columnGap; set => SetProperty(ref _columnGap, value); }

    /// <summary>Gap between rows, pixels.</summary>
    public float RowGap { get => _rowGap; set => SetProperty(ref _rowGap, value); }

    /// <summary>Backward-compat fallback: if no child sets Fill, grow the last child in placement order instead.</summary>
    public bool StretchLastToFill { get => _stretchLastToFill; set => SetProperty(ref _stretchLastToFill, value); }

    /// <summary>Solved column left offsets from the last layout pass (contentRect-local).</summary>
    public System.Collections.Generic.IReadOnlyList<float> SolvedColumnPositions { get => _colPos; }

    /// <summary>Solved column widths from the last layout pass.</summary>
    public System.Collections.Generic.IReadOnlyList<float> SolvedColumnSizes { get => _colSize; }

    /// <summary>Solved row top offsets from the last layout pass (contentRect-local).</summary>
    public System.Collections.Generic.IReadOnlyList<float> SolvedRowPositions { get => _rowPos; }

    /// <summary>Solved row heights from the last layout pass.</summary>
    public System.Collections.Generic.IReadOnlyList<float> SolvedRowSizes { get => _rowSize; }

    /// <summary>Number of solved columns after the last layout pass.</summary>
    public int SolvedColumnCount { get => _colSize?.Length ?? 0; }

    /// <summary>Number of solved rows after the last layout pass.</summary>
    public int SolvedRowCount { get => _rowSize?.Length ?? 0; }

    #endregion

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        // Cells and work tracks are rebuilt only here. The vertical input and both Set passes use
        // what this pass produced, so it must run first, as Unity's layout order guarantees.
        BuildCells();
        // Preferred size equals minimum size: padding, plus gaps, plus the sum of track mins. For
        // example, 3 columns with min 50 and gap 4 give padding plus 8 plus 150.
        float width = padding.horizontal + Gap(_columnGap, _colsWork.Count) + SumMin(_colsWork);
        SetLayoutInputForAxis(width, width, 1f, 0);
    }

    public override void CalculateLayoutInputVertical()
    {
        float height = padding.vertical + Gap(_rowGap, _rowsWork.Count) + SumMin(_rowsWork);
        SetLayoutInputForAxis(height, height, 1f, 1);
    }

    public override void SetLayoutHorizontal()
    {
        float inner = rectTransform.rect.size.x - padding.horizontal;
        SolveTracks(_colsWork, inner, _columnGap, ref _colSize, ref _colPos, padding.left);
        PlaceChildren(0);
    }

    public override void SetLayoutVertical()
    {
        float inner = rectTransform.rect.size.y - padding.vertical;
        SolveTracks(_rowsWork, inner, _rowGap, ref _rowSize, ref _rowPos, padding.top);
        PlaceChildren(1);
    }

    // ------------------------------------------------------------------ build

    private void BuildCells()
    {
        List<RectTransform> children = rectChildren;
        int n = children.Count;

        // The array only grows, so entries past n can be stale. Later loops stop at n or at the
        // child count.
        if (_cells == null || _cells.Length < n)
            _cells = new Cell[n];

        int cols = Mathf.Max(1, _columns.Count);
        int autoIndex = 0;
        int rows = 1;
        int auto = -1;

        for (int i = 0; i < n; i++)
        {
            FlexGridCell fgc = children[i].GetComponent<FlexGridCell>();

            int col, row, cs, rs;
            if (fgc != null && fgc.Column >= 0 && fgc.Row >= 0)
            {
                col = fgc.Column; row = fgc.Row;
                cs = fgc.ColumnSpan; rs = fgc.RowSpan;
            }
            else
            {
                // no explicit cell - auto-flow in placement order, left to right
                cs = fgc != null ? fgc.ColumnSpan : 1;
                rs = fgc != null ? fgc.RowSpan : 1;
                // Auto-flow places cells in reading order. With 4 columns, the sixth auto item
                // (index 5) lands at column 1, row 1. Spans do not move later items along.
                col = autoIndex % cols;
                row = autoIndex / cols;
                autoIndex++;
                auto = i;   // last auto-flow child = fallback fill target
            }

            col = Mathf.Clamp(col, 0, cols - 1);
            // Column spans are cut at the right edge. Column 2 with span 5 in 4 columns becomes
            // span 2. Rows are not limited, and extra rows are added implicitly.
            if (col + cs > cols) cs = cols - col;
            cs = Mathf.Max(1, cs);
            rs = Mathf.Max(1, rs);
            row = Mathf.Max(0, row);

            _cells[i] = new Cell { col = col, row = row, colSpan = cs, rowSpan = rs, fill = fgc != null && fgc.Fill };
            rows = Mathf.Max(rows, row + rs);
        }

        _colsWork.Clear();
        if (_columns.Count == 0) _colsWork.Add(ImplicitTrack);   // no columns defined - use a single implicit column
        else _colsWork.AddRange(_columns);

        // The row count is the larger of the defined rows and the rows actually used, and it is at
        // least 1.
        int smRows = Mathf.Max(Mathf.Max(1, _rows.Count), rows);
        _rowsWork.Clear();
        for (int i = 0; i < smRows; i++)
            _rowsWork.Add(i < _rows.Count ? _rows[i] : ImplicitTrack);

        ExpandFillCells(n, cols, smRows, auto);
    }

    /// <summary>
    /// Grow Fill cells into the empty cells to their right and below. Items never overlap
    /// each other - each cell claims only empty space.
    /// </summary>
    private void ExpandFillCells(int n, int cols, int rows, int lastAutoIndex)
    {
        bool anyFill = false;
        for (int i = 0; i < n; i++)
            if (_cells[i].fill) { anyFill = true; break; }

        // backward compat: nobody set Fill - grow the last child in placement order
        if (!anyFill && _stretchLastToFill && lastAutoIndex >= 0)
        {
            Cell lc = _cells[lastAutoIndex];
            lc.fill = true;
            _cells[lastAutoIndex] = lc;
        }

        int size = cols * rows;
        if (size <= 0) return;
        if (_occ == null || _occ.Length < size) _occ = new bool[size];
        for (int i = 0; i < size; i++) _occ[i] = false;

        // Every cell is marked first, so a Fill cell only grows into space that no other child
        // takes, whatever order the children are in.
        for (int i = 0; i < n; i++)
            MarkOccupied(_cells[i], cols, rows, true);

        for (int i = 0; i < n; i++)
        {
            if (!_cells[i].fill) continue;
            Cell c = _cells[i];

            // grow right: keep taking the empty column strip touching the right edge
            while (c.col + c.colSpan < cols && StripEmpty(c.col + c.colSpan, c.row, 1, c.rowSpan, cols, rows))
                c.colSpan++;
            // grow down: same for the bottom edge, across the final width
            while (c.row + c.rowSpan < rows && StripEmpty(c.col, c.row + c.rowSpan, c.colSpan, 1, cols, rows))
                c.rowSpan++;

            // now occupied too, so other cells route around it (prevents overlap)
            MarkOccupied(c, cols, rows, true);
            _cells[i] = c;
        }
    }

    private void MarkOccupied(Cell cell, int cols, int rows, bool value)
    {
        for (int r = cell.row; r < cell.row + cell.rowSpan && r < rows; r++)
            for (int cl = cell.col; cl < cell.col + cell.colSpan && cl < cols; cl++)
                _occ[r * cols + cl] = value;
    }

    /// <summary>
    /// False when the strip would go past the grid, so growth stops at the edges.
    /// </summary>
    private bool StripEmpty(int col, int row, int w, int h, int cols, int rows)
    {
        if (col + w > cols || row + h > rows) return false;
        for (int r = row; r < row + h; r++)
            for (int cl = col; cl < col + w; cl++)
                if (_occ[r * cols + cl]) return false;
        return true;
    }

    // ------------------------------------------------------------------ solve

    private void SolveTracks(List<GridTrack> tracks, float inner, float gap, ref float[] size, ref float[] pos, float startPad)
    {
        int n = tracks.Count;
        if (n == 0) { size = System.Array.Empty<float>(); pos = System.Array.Empty<float>(); return; }
        if (size == null || size.Length != n) size = new float[n];
        if (pos == null || pos.Length != n) pos = new float[n];
        if (_frozen == null || _frozen.Length < n) _frozen = new bool[n];

        // Gaps come off first. 3 tracks with gap 4 in 300 leave 292 to share.
        float gaps = n > 1 ? gap * (n - 1) : 0f;
        float free = inner - gaps;

        for (int i = 0; i < n; i++)
        {
            size[i] = Mathf.Max(0f, tracks[i].min);
            _frozen[i] = false;
        }

        // Each pass either freezes at least one capped track or hands out the rest and stops. With
        // n + 1 passes there are always enough.
        for (int pass = 0; pass <= n; pass++)
        {
            float assigned = 0f;
            for (int i = 0; i < n; i++) assigned += size[i];
            float remaining = free - assigned;
            // When the mins already fill or overflow the space, tracks stay at their mins and the
            // grid spills over.
            if (remaining <= 0.01f) break;

            float weightSum = 0f;
            for (int i = 0; i < n; i++) if (!_frozen[i]) weightSum += Mathf.Max(0f, tracks[i].weight);
            if (weightSum <= 0f) break;

            bool anyCapped = false;
            for (int i = 0; i < n; i++)
            {
                if (_frozen[i]) continue;
                float w = Mathf.Max(0f, tracks[i].weight);
                if (w <= 0f) continue;

                // Example: 100 left with weights 1 and 3 gives 25 and 75. If the second track's
                // max is 60, it freezes at 60 and the next pass hands the new remainder to the
                // first track.
                float extra = remaining * (w / weightSum);
                // Capped tracks are set to their max before the next pass works out how much is
                // left.
                if (size[i] + extra > tracks[i].max)
                {
                    size[i] = tracks[i].max;
                    _frozen[i] = true;
                    anyCapped = true;
                }
            }

            if (!anyCapped)
            {
                for (int i = 0; i < n; i++)
                {
                    if (_frozen[i]) continue;
                    float w = Mathf.Max(0f, tracks[i].weight);
                    if (w > 0f) size[i] += remaining * (w / weightSum);
                }
                break;
            }
        }

        float p = startPad;
        for (int i = 0; i < n; i++)
        {
            pos[i] = p;
            // Offsets build up as size plus gap, starting after the leading padding.
            p += size[i] + gap;
        }
    }

    private void PlaceChildren(int axis)
    {
        List<RectTransform> children = rectChildren;
        float[] pos = axis == 0 ? _colPos : _rowPos;
        float[] size = axis == 0 ? _colSize : _rowSize;
        if (pos == null || size == null || size.Length == 0) return;

        int last = size.Length - 1;
        for (int i = 0; i < children.Count; i++)
        {
            Cell c = _cells[i];
            int start = axis == 0 ? c.col : c.row;
            int span = axis == 0 ? c.colSpan : c.rowSpan;

            // Start and span are clamped to the solved tracks, so a cell that points past the last
            // track is drawn in the last track.
            start = Mathf.Clamp(start, 0, last);
            int end = Mathf.Clamp(start + span - 1, start, last);

            float left = pos[start];
            float right = pos[end] + size[end];

            // Rounding to whole pixels keeps edges sharp. The width is at least 0 in case rounding
            // reverses the edges.
            SetChildAlongAxis(children[i], axis, Mathf.Round(left), Mathf.Max(0f, Mathf.Round(right - left)));
        }
    }

    // ------------------------------------------------------------------ helpers

    private static float Gap(float gap, int count) => count <= 1 ? 0f : gap * (count - 1);

    private static float SumMin(List<GridTrack> tracks)
    {
        float s = 0f;
        for (int i = 0; i < tracks.Count; i++) s += Mathf.Max(0f, tracks[i].min);
        return s;
    }

    private struct Cell { public int col, row, colSpan, rowSpan; public bool fill; }
}
