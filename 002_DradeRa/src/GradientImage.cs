using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// An image whose colour fades from one colour to another along a
// direction. With a sprite assigned, the sprite's colours are multiplied
// with the gradient.
public class GradientImage : Image
{
    [SerializeField] Gradient _gradient = new Gradient();

    // Direction of the fade, in degrees.
    [Range(0f, 360f)]
    [SerializeField] float _rotation;

    // Copies the keys and mode of another gradient.
    public void SetGradient(Gradient gradient)
    {
        _gradient.SetKeys(gradient.colorKeys, gradient.alphaKeys);
        _gradient.mode = gradient.mode;
        SetVerticesDirty();
    }

    // Sets the direction of the fade.
    public void SetRotation(float degrees)
    {
        _rotation = degrees;
        SetVerticesDirty();
    }

    /// <summary>
    /// With a sprite, the sprite mesh is kept and tinted; without one, a banded quad is built from
    /// scratch.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        if (sprite != null)
        {
            base.OnPopulateMesh(vh);
            TintWithGradient(vh);
            return;
        }

        BuildGradientMesh(vh);
    }

    // Colour already present in the sprite is multiplied with it.
    void TintWithGradient(VertexHelper vh)
    {
        GetGradientRange(out float min, out float max, out float cos, out float sin);
        // A zero extent along the axis (an empty rect) leaves the sprite colours untouched,
        // because InverseLerp would have no range.
        if (Mathf.Approximately(min, max)) return;

        UIVertex vert = UIVertex.simpleVert;
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref vert, i);
            // t is the vertex's place along the axis. At rotation 0 on a rect from x -50 to 50, x
            // = 25 gives t = 0.75.
            float t = Mathf.InverseLerp(min, max, vert.position.x * cos + vert.position.y * sin);
            vert.color = (Color32)(_gradient.Evaluate(t) * (Color)vert.color);
            vh.SetUIVertex(vert, i);
        }
    }

    // Without a sprite, builds the quad directly. A vertex per gradient key
    // per side keeps every band perpendicular to the direction, so midpoints
    // can be placed anywhere along the rotated axis.
    void BuildGradientMesh(VertexHelper vh)
    {
        // The mesh is cleared first, so an early return below draws nothing at all.
        vh.Clear();

        GetGradientRange(out float min, out float max, out float cos, out float sin);
        if (Mathf.Approximately(min, max)) return;

        // The perpendicular axis (-sin, cos) gives how far each band must reach to cover the whole
        // rect.
        ProjectCornersOntoAxis(-sin, cos, out float perpMin, out float perpMax);

        // Positions along the axis: the ends plus every interior key.
        List<float> positions = new List<float> { 0f };
        foreach (var key in _gradient.colorKeys)
        {
            // The ends are left out here so 0 and 1 appear only once. Alpha keys add no band, so
            // alpha only changes at colour key times.
            if (key.time > 0.0001f && key.time < 0.9999f) positions.Add(key.time);
        }
        positions.Add(1f);
        // Colour keys are not assumed to be in order, so the list is sorted before the columns are
        // built.
        positions.Sort();

        for (int i = 0; i < positions.Count; i++)
        {
            float pos = positions[i];
            float axial = Mathf.Lerp(min, max, pos);
            Color32 color = _gradient.Evaluate(pos);

            // This turns (along-axis, across-axis) coordinates back into local x and y by rotating
            // with cos and sin.
            Vector2 bottom = new Vector2(axial * cos - perpMin * sin, axial * sin + perpMin * cos);
            Vector2 top = new Vector2(axial * cos - perpMax * sin, axial * sin + perpMax * cos);

            UIVertex vert = UIVertex.simpleVert;
            vert.position = bottom;
            vert.color = color;
            vh.AddVert(vert);

            vert = UIVertex.simpleVert;
            vert.position = top;
            vert.color = color;
            vh.AddVert(vert);
        }

        // Vertex 2i is the bottom and 2i+1 the top of column i; each neighbouring pair of columns
        // forms two triangles.
        for (int i = 0; i < positions.Count - 1; i++)
        {
            int b = i * 2;
            int t = i * 2 + 1;
            int nextB = i * 2 + 2;
            int nextT = i * 2 + 3;
            vh.AddTriangle(b, nextT, t);
            vh.AddTriangle(b, nextB, nextT);
        }
    }

    // The axis the gradient runs along, and the extent along it that the
    // quad's corners reach.
    void GetGradientRange(out float minDir, out float maxDir, out float cos, out float sin)
    {
        cos = Mathf.Cos(_rotation * Mathf.Deg2Rad);
        sin = Mathf.Sin(_rotation * Mathf.Deg2Rad);
        ProjectCornersOntoAxis(cos, sin, out minDir, out maxDir);
    }

    /// <summary>
    /// Projects all four rect corners onto the axis. min and max start at the float extremes, so
    /// the first corner sets both.
    /// </summary>
    void ProjectCornersOntoAxis(float axisX, float axisY, out float min, out float max)
    {
        Rect rect = rectTransform.rect;
        Vector2[] corners = {
            new Vector2(rect.xMin, rect.yMin),
            new Vector2(rect.xMin, rect.yMax),
            new Vector2(rect.xMax, rect.yMax),
            new Vector2(rect.xMax, rect.yMin)
        };

        min = float.MaxValue;
        max = float.MinValue;
        foreach (var corner in corners)
        {
            float value = corner.x * axisX + corner.y * axisY;
            if (value < min) min = value;
            if (value > max) max = value;
        }
    }
}
