/*
 * Draws a radar-style polygon as a UI mesh. Each entry of verticesDistances is a fraction of half
 * the rect's smaller side, and CalculatePositions turns the entries into points evenly spaced
 * around the centre. OnPopulateMesh then builds, in order, a filled fan, one border quad per edge
 * and a 16-segment disc at each point. DrawPolygon is the entry for new data: it stores the
 * distances, recomputes the points, rebuilds the bubble labels and marks the graphic dirty. With
 * fewer than three distances the points array is empty and nothing is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiderGraphic : MaskableGraphic
{
    public float thickness = 10;
    public Color thicknessColor;
    public bool fill = true;
    [Range(0f, 1f)]
    public float[] verticesDistances = new float[3];
    [Space(10)]
    [Range(0f, 360f)]
    public float rotation;
    [Space(10)]
    [Range(0f, 10f)]
    public float pointRadious = 1;
    private Vector3[] _positions = new Vector3[0];
    public GameObject bubblePrefab;
    private BubblesGroup _bubblesGroup;

    protected override void Awake()
    {
        // Fewer than three distances cannot form a polygon, so they are replaced by an empty array
        // and CalculatePositions leaves _positions empty.
        if (verticesDistances.Length < 3) verticesDistances = new float[0];
        CalculatePositions();
        // When no bubble group is held or there is no polygon, every child is destroyed. The loop
        // walks from the last child so removing one does not shift the indices still to visit.
        if (_bubblesGroup == null || verticesDistances.Length < 3)
            for (int i = transform.childCount - 1; i > -1; i--)
                DestroyImmediate(transform.GetChild(i).gameObject);
        SetAllDirty();
    }
    protected override void OnDestroy()
    {
        if (_bubblesGroup)
            DestroyImmediate(_bubblesGroup.gameObject);
    }

    public void DrawPolygon(float[] verticesDistances, bool drawBubbles)
    {
        // The caller's array is stored as is, so later changes to it show up on the next
        // recalculation.
        this.verticesDistances = (verticesDistances.Length < 3) ? new float[0] : verticesDistances;
        CalculatePositions();
        // Destroy bubbles
        if (_bubblesGroup) DestroyImmediate(_bubblesGroup.gameObject);
        if (drawBubbles) CreateBubbles();
        SetAllDirty();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        if (_positions.Length < 3) return;
        // The border alpha is forced to 1 on every rebuild, so the border is drawn whenever
        // thickness is positive.
        thicknessColor.a = 1;
        UIVertex vert = UIVertex.simpleVert;

        // MeshFill uses fixed indices starting at 0, so it only works as the first mesh written
        // after vh.Clear().
        if (fill && color.a > 0) MeshFill(vh);
        if (thickness > 0 && thicknessColor.a > 0)
        {
            float halfThickness = thickness * .5f;
            MeshBorder(vh, halfThickness);
            MeshPoints(vh, halfThickness);
        }
    }
    /// <summary>
    /// Vertices 0..n-1 are the polygon points and vertex n is the centre at the origin, fanned into
    /// n triangles. For n = 5 the triangles are (5,0,1) to (5,3,4), and (5,4,0) closes the shape.
    /// </summary>
    private void MeshFill(VertexHelper vh)
    {
        int length = _positions.Length;
        UIVertex vert = UIVertex.simpleVert;
        vert.color = color;
        for (int i = 0; i < length; i++)
        {
            vert.position = _positions[i];
            vh.AddVert(vert);
        }
        // Add the last vertex
        vert.position = Vector3.zero;
        vh.AddVert(vert);
        length--;
        for (int i = 0; i < length; i++)
            vh.AddTriangle(length + 1, i, i + 1);
        vh.AddTriangle(length + 1, length, 0);
    }
    /// <summary>
    /// Each edge from point i to the next point, wrapping at the end, becomes a rectangle. Its four
    /// corners are both endpoints pushed out and back by halfThickness along the edge's
    /// perpendicular. Indices start at currentVertCount, so the border can follow the fill or stand
    /// alone.
    /// </summary>
    private void MeshBorder(VertexHelper vh, float halfThickness)
    {
        int length = _positions.Length;
        int count = vh.currentVertCount;
        int initialCount = count;

        UIVertex vert = UIVertex.simpleVert;
        vert.color = thicknessColor;

        Vector3 startPosition = _positions[length - 1];
        for (int i = 0; i < length; i++)
        {
            Vector3 position1 = _positions[i];
            Vector3 position2 = (i + 1 == length) ? _positions[0] : _positions[i + 1];


            // Vector2.Perpendicular turns the edge 90° counter-clockwise, and z is dropped by the
            // Vector2 conversion.
            Vector3 normal = Vector2.Perpendicular(position2 - position1).normalized * halfThickness;

            vert.position = position1 + normal;
            vh.AddVert(vert);
            vert.position = position2 + normal;
            vh.AddVert(vert);

            vert.position = position2 - normal;
            vh.AddVert(vert);

            vert.position = position1 - normal;
            vh.AddVert(vert);
        }

        // Quad k starts at initialCount + 4k and is split into triangles (0,1,2) and (2,3,0) of
        // its four vertices.
        count += length * 4;

        for (int i = initialCount; i < count; i += 4)
        {
            vh.AddTriangle(i, i + 1, i + 2);
            vh.AddTriangle(i + 2, i + 3, i);
        }
    }

    private void MeshPoints(VertexHelper vh, float halfThickness)
    {
        int initialCount = vh.currentVertCount;
        int length = _positions.Length;
        UIVertex vert = UIVertex.simpleVert;
        vert.color = thicknessColor;
        // The disc radius never drops below half the border width for non-negative pointRadious.
        // For example, thickness 10 with pointRadious 1 gives 5 × 2 = 10.
        float radious = (pointRadious + 1f) * halfThickness;
        for (int i = 0; i < length; i++)
        {
            AddCircle(vh, _positions[i], halfThickness, radious);
        }
    }
    /// <summary>
    /// A centre vertex is followed by 16 rim vertices at 22.5° steps. The loop adds 15 fan
    /// triangles, and the last one joins rim vertex 16 back to rim vertex 1.
    /// </summary>
    private void AddCircle(VertexHelper vh, Vector3 position, float halfBorder, float radius)
    {
        int count = vh.currentVertCount;
        int initialCount = count;
        const float A = 22.5f;
        float x, y;
        float cosA;
        float sinA;
        UIVertex vert = UIVertex.simpleVert;
        vert.color = thicknessColor;
        vert.position = position;
        vh.AddVert(vert);
        for (int i = 0; i < 16; i++)
        {
            float a = Mathf.Deg2Rad * (i * A);
            cosA = Mathf.Cos(a);
            sinA = Mathf.Sin(a);
            vert.position = position + new Vector3(radius * cosA, radius * sinA, 0);
            vh.AddVert(vert);
        }
        count += 16;
        for (int i = initialCount + 1; i < count; i++)
        {
            vh.AddTriangle(initialCount, i, i + 1);
        }

        // Add the last triangle
        vh.AddTriangle(initialCount, initialCount + 16, initialCount + 1);
    }

    /// <summary>
    /// Builds one bubble per point, labelled with its distance as a rounded percentage, so 0.756
    /// gives "76%". It reads _positions, so CalculatePositions must run first. The parent group is
    /// created once, at the local origin with unit scale.
    /// </summary>
    private void CreateBubbles()
    {
        int length = verticesDistances.Length;
        if (length > 2)
        {
            // if the first time we create bubble parent
            if (_bubblesGroup == null)
            {
                _bubblesGroup = new GameObject("BubblesParent").AddComponent<BubblesGroup>();
                _bubblesGroup.transform.parent = transform;
                _bubblesGroup.transform.localPosition = new Vector3(0, 0, 0);
                _bubblesGroup.transform.localScale = new Vector3(1, 1, 1);
            }
            // Humble Bubbles
            BubbleController[] bubbles = new BubbleController[length];
            for (int i = 0; i < length; i++)
            {
                BubbleController bubbleController = Instantiate(bubblePrefab, _bubblesGroup.transform).GetComponent<BubbleController>();
                bubbleController.Initialize(_bubblesGroup, i, (Vector2)_positions[i], (verticesDistances[i] * 100f).ToString("0") + "%");
                bubbles[i] = bubbleController;
            }

            _bubblesGroup.SetBubbles(bubbles);
        }
    }

    /// <summary>
    /// The angle step is 360/n, the first point sits at rotation + 90°, and the -i term places
    /// later points clockwise. For n = 4 and rotation 0 the angles are 90°, 0°, -90° and -180°:
    /// top, right, bottom, left. In a 200×100 rect, size is 50, so a distance of 0.5 lies 25 units
    /// out.
    /// </summary>
    private void CalculatePositions()
    {
        int length = verticesDistances.Length;
        if (length < 3)
        {
            _positions = new Vector3[0];
            return;
        }
        _positions = new Vector3[length];
        float ReferenceAngle = 360f / length;
        float size = rectTransform.rect.width > rectTransform.rect.height ? rectTransform.rect.height : rectTransform.rect.width;
        size *= .5f;
        float distance;
        float cosA;
        float sinA;
        float fixedRotation = (rotation + 90);
        for (int i = 0; i < length; i++)
        {
            distance = verticesDistances[i] * size;
            float angle = Mathf.Deg2Rad * (-i * ReferenceAngle + fixedRotation);
            cosA = Mathf.Cos(angle);
            sinA = Mathf.Sin(angle);
            _positions[i] = new Vector3(distance * cosA, distance * sinA, 0);
        }
    }
}
