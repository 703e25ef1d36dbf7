using UnityEngine;
using UnityEngine.UI;

public class LineGraphic : MaskableGraphic
{
    /// <summary>
    /// Thickness of the line.
    /// </summary>
    public float thickness = 10;

    /// <summary>
    /// Points to draw the line. Each point must be a normalized position. X value represent the horizontal position and Y value
    /// represent vertical position.
    /// </summary>
    public Vector2[] points = new Vector2[6];

    [Tooltip("Prefab instantiated to create info bubbles.")]
    public GameObject bubblePrefab;

    [Space(10)]
    [Range(0, 2)]
    public float pointRadious = 1;

    private Vector3[] _positions = new Vector3[0];

    private float _yMaxValue = 100;

    private BubblesGroup _bubblesGroup;

   
    protected override void Awake()
    {
        // Fewer than two points cannot make a line, so none are kept.
        if (points.Length < 2)
        {
            points = new Vector2[0];
        }

        CalculatePositions();

        //Destroy existing bubbles if no points set
        if (_bubblesGroup == null || points.Length == 0)
        {
            for (int i = transform.childCount - 1; i > -1; i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }

        SetAllDirty();
    }

    protected override void OnDestroy()
    {
        if (_bubblesGroup)
        {
            DestroyImmediate(_bubblesGroup.gameObject);
        }
    }

    /// <summary>
    /// Public function to draw the line.
    /// </summary>
    /// <param name="normalizedPoints">Points to draw the line. Each point must be normalized position. X value represent the horizontal position and Y value
    /// represent vertical position.
    /// </param>  
    /// <param name="drawBubbles">Draw info bubbbles? </param>  
    /// <param name="yMaxValue">Maxvalue on Y axis to show in bubles. points.y * yMaxValue. </param> 
    public void DrawLine(Vector2[] normalizedPoints, bool drawBubbles, float yMaxValue = 100)
    {
        _yMaxValue = yMaxValue;

        // The array is kept, not copied, so later edits by the caller change the points until
        // positions are recalculated.
        points = normalizedPoints.Length < 2 ? new Vector2[0] : normalizedPoints;

        CalculatePositions();

        if (_bubblesGroup)
        {
            DestroyImmediate(_bubblesGroup.gameObject);
        }

        if (drawBubbles)
        {
            CreateBubbles();
        }

        SetAllDirty();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();

        //If don't have enought points to draw a line return.
        if (_positions.Length < 2)
        {
            return;
        }

        // Forces alpha to 1 on the graphic's colour.
        color = new Color(color.r, color.g, color.b);
        UIVertex uiVertex = UIVertex.simpleVert;
        uiVertex.color = color;

        //Set all line quad
        float widthFactor = thickness * 0.5f;
        Vector3 pos, pos2;
        Vector3 posCurrent = _positions[0];
        Vector3 normal;
        // One quad per segment between consecutive points, four vertices each, in order for the
        // triangle pass.
        int quadsCount = points.Length;

        for (int i = 1; i < quadsCount; i++)
        {
            pos = _positions[i];
            // Offsets by half the thickness on each side; a zero-length segment gives a zero
            // normal and a flat quad.
            normal = Vector2.Perpendicular(pos - posCurrent).normalized * widthFactor;

            uiVertex.position = (posCurrent + normal);
            vh.AddVert(uiVertex);

            uiVertex.position = (pos + normal);
            vh.AddVert(uiVertex);

            uiVertex.position = (pos - normal);
            vh.AddVert(uiVertex);

            uiVertex.position = (posCurrent - normal);
            vh.AddVert(uiVertex);

            posCurrent = pos;
        }

        quadsCount = vh.currentVertCount;
        for (int i = 0; i < quadsCount; i += 4)
        {
            vh.AddTriangle(i, i + 1, i + 2);
            vh.AddTriangle(i + 2, i + 3, i);
        }

        //Set point radious
        float radious = (pointRadious + 1) * widthFactor;
        quadsCount = _positions.Length;

        for (int i = 0; i < quadsCount; i++)
        {
            AddCircle(vh, _positions[i], radious);
        }
    }

    private void AddCircle(VertexHelper vh, Vector3 position, float radius)
    {
        int index = vh.currentVertCount;

        int startIndex = index;
        int segmentsCount = 16;

        var degree = 360f / segmentsCount;

        float cos, sin;
        UIVertex uiVertex = UIVertex.simpleVert;
        uiVertex.color = color;

        uiVertex.position = position;
        vh.AddVert(uiVertex);

        for (int i = 0; i < segmentsCount; i++)
        {
            float rad = Mathf.Deg2Rad * (i * degree);
            cos = Mathf.Cos(rad);
            sin = Mathf.Sin(rad);
            uiVertex.position = position + new Vector3(radius * cos, radius * sin);
            vh.AddVert(uiVertex);
        }

        index += segmentsCount;

        //Set trianges
        for (int i = startIndex + 1; i < index; i++)
        {
            // The last pass joins vertex 16 to index 17, which is not added here; the closing
            // triangle follows.
            vh.AddTriangle(startIndex, i, i + 1);
        }

        vh.AddTriangle(startIndex, startIndex + segmentsCount, startIndex + 1);
    }

    /// <summary>
    /// Bubbles for each point
    /// </summary>
    private void CreateBubbles()
    {
        int quadsCount = points.Length;

        if (quadsCount > 0)
        {
            _bubblesGroup = new GameObject("BubblesGroup").AddComponent<BubblesGroup>();
            _bubblesGroup.transform.parent = transform;
            _bubblesGroup.transform.localPosition = new Vector3(0, 0, 0);
            _bubblesGroup.transform.localScale = new Vector3(1, 1, 1);

            var bubbles = new System.Collections.Generic.List<BubbleController>();
            BubbleController bubble;

            int validPointIndex = 0;
            for (int i = 0; i < quadsCount; i++)
            {
                // Points with y 0 or below get no bubble, and validPointIndex counts only the
                // bubbles made.
                if (points[i].y > 0)
                {  //Dont show  points whith y 0
                    bubble = Instantiate(bubblePrefab, _bubblesGroup.transform).GetComponent<BubbleController>();
                    // Example: y 0.456 with yMaxValue 100 shows "46".
                    bubble.Initialize(_bubblesGroup, validPointIndex, _positions[i], (points[i].y * _yMaxValue).ToString("0."));
                    bubbles.Add(bubble);
                    validPointIndex++;
                }
            }

            _bubblesGroup.SetBubbles(bubbles.ToArray());
        }
    }

    private void CalculatePositions()
    {
        var pointCount = points.Length;
        var parentRectSize = new Vector2(rectTransform.rect.width, rectTransform.rect.height);

        _positions = new Vector3[pointCount];

        for (int i = 0; i < pointCount; i++)
        {
            // Positions scale by this graphic's current size, so a resize needs DrawLine again to
            // move them.
            _positions[i] = new Vector3(points[i].x * parentRectSize.x, points[i].y * parentRectSize.y, 0);
        }
    }
}
