/*
 * Draws a regular polygon inside this UI element. CalculateVertices places the outer points on a
 * circle whose radius is half the rect's smaller side. OnPopulateMesh triangulates them once at
 * full size in the main color, then four more times at shrinking scales in secondaryColor. Vertex
 * positions are cached, so they are recomputed only by Awake or the DrawPolygon overloads.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class PolygonLadderGraphic : MaskableGraphic
{
    [Range(3, 16)]
    public int sides;
    [Range(0, 360)]
    public float rotation;

    public Color secondaryColor;
    
    private Vector3[] _vertices;
    private float _size;

    protected override void Awake()
    {
        CalculateVertices();
    }

    public void DrawPolygon(int sides)
    {
        this.sides = sides;
        // Marks the mesh for rebuild; the vertices are recomputed right after, before that rebuild
        // runs.
        SetVerticesDirty();
        
        CalculateVertices();
    }

    public void DrawPolygon(int sides, float rotation)
    {
        this.sides = sides;
        this.rotation = rotation;
        SetVerticesDirty();
        
        CalculateVertices();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();

        if (_vertices.Length == 0) return;

        if (color.a > 0)
        {
            MeshFill(vh, color, 1f);
        }
        
        if (secondaryColor.a > 0)
        {
            for (int i = 0; i < 4; i++)
            {
                // The scales are 0.82, 0.64, 0.46 and 0.28, each fill added after the earlier
                // ones.
                MeshFill(vh, secondaryColor, 0.82f - (i * 0.18f));
            }
        }
    }

    private void MeshFill(VertexHelper vh, Color color, float normalizedSize)
    {
        var indexOffset = vh.currentVertCount;
        var indexEnd = _vertices.Length + indexOffset;

        UIVertex centerVertex = UIVertex.simpleVert;
        centerVertex.color = color;

        for (int i = indexOffset; i < indexEnd; i++)
        {
            centerVertex.position = _vertices[i - indexOffset] * normalizedSize;
            vh.AddVert(centerVertex);
        }

        // Centro do poligono
        centerVertex.position = new Vector3(0, 0, 0);
        vh.AddVert(centerVertex);

        // After the decrement indexEnd is the last outer vertex, and the triangles fan from it
        // across each consecutive pair of outer vertices.
        indexEnd -= 1;
        for (int i = indexOffset; i < indexEnd; i++)
        {
            vh.AddTriangle(indexEnd, i, i + 1);
        }
    }

    private void CalculateVertices()
    {
        var angleBetweenVertices = 360f / sides;

        // A 200 by 100 rect gives a radius of 50.
        _size = rectTransform.rect.width > rectTransform.rect.height ? rectTransform.rect.height : rectTransform.rect.width;
        _size *= 0.5f;

        _vertices = new Vector3[sides];

        var angle = rotation + 90;
        
        float x;
        float y;
        
        for (int i = 0; i < sides; i++)
        {
            // Starts at rotation + 90 degrees and steps clockwise: with 4 sides and rotation 0 the
            // points sit at 90, 0, -90 and -180 degrees.
            var angleInRadians = Mathf.Deg2Rad * (-i * angleBetweenVertices + angle);

            x = Mathf.Cos(angleInRadians);
            y = Mathf.Sin(angleInRadians);
            
            _vertices[i] = new Vector3(_size * x, _size * y, 0);
        }
    }
}
