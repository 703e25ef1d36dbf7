using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Gradient along an angle on a UI graphic. Triangles are cut at the gradient's stops
// and each vertex colour is multiplied by the gradient, so the graphic's own colour
// acts as a tint on the result.
[RequireComponent(typeof(Graphic))]
public class UIGradient : BaseMeshEffect
{
    [SerializeField] private Gradient _gradient = new Gradient();
    [Tooltip("Degrees; -90 runs top to bottom, 0 left to right")]
    [SerializeField] private float _angle = -90f;

    private Vector2 _direction;
    private float _min;
    private float _span;

    public Gradient Gradient { get => _gradient; set { _gradient = value; Refresh(); } }
    public float Angle { get => _angle; set { _angle = value; Refresh(); } }

    public void Refresh()
    {
        if (graphic != null) graphic.SetVerticesDirty();
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive() || _gradient == null) return;
        // With zero span every vertex would divide by zero in TimeOf, so the mesh is left
        // unchanged.
        if (!Measure(graphic.rectTransform.rect)) return;

        CollectCuts();
        vh.GetUIVertexStream(_stream);
        _output.Clear();

        // The stream holds separate triangles, three vertices each; a trailing partial triangle is
        // ignored.
        for (int triangle = 0; triangle + 2 < _stream.Count; triangle += 3)
        {
            _remaining.Clear();
            _remaining.Add(_stream[triangle]);
            _remaining.Add(_stream[triangle + 1]);
            _remaining.Add(_stream[triangle + 2]);

            float from = 0f;
            foreach (float cut in _cuts)
            {
                Split(_remaining, cut, _below, _above);
                Emit(_below, from, cut);
                (_remaining, _above) = (_above, _remaining);
                from = cut;
                // A triangle entirely below a cut leaves nothing above it, so further cuts are
                // skipped.
                if (_remaining.Count < 3) break;
            }

            Emit(_remaining, from, 1f);
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(_output);
    }

    // Time runs from 0 at the lowest projection of the rect on the axis to 1 at the
    // highest. Returns false for a degenerate rect.
    private bool Measure(Rect rect)
    {
        float radians = _angle * Mathf.Deg2Rad;
        _direction = new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));

        float a = Vector2.Dot(new Vector2(rect.xMin, rect.yMin), _direction);
        float b = Vector2.Dot(new Vector2(rect.xMax, rect.yMin), _direction);
        float c = Vector2.Dot(new Vector2(rect.xMin, rect.yMax), _direction);
        float d = Vector2.Dot(new Vector2(rect.xMax, rect.yMax), _direction);

        _min = Mathf.Min(Mathf.Min(a, b), Mathf.Min(c, d));
        _span = Mathf.Max(Mathf.Max(a, b), Mathf.Max(c, d)) - _min;
        return _span > 0f;
    }

    // The times of all colour and alpha keys strictly between 0 and 1, sorted and
    // without duplicates.
    private void CollectCuts()
    {
        _cuts.Clear();
        foreach (var key in _gradient.colorKeys) AddCut(key.time);
        foreach (var key in _gradient.alphaKeys) AddCut(key.time);
        _cuts.Sort();
    }

    private static void AddCut(float time)
    {
        // Keys at 0 or 1 would cut on the rect's edge and add no band; repeated times would make
        // empty bands.
        if (time <= 0f || time >= 1f || _cuts.Contains(time)) return;
        _cuts.Add(time);
    }

    private float TimeOf(UIVertex vertex)
    {
        return (Vector2.Dot(vertex.position, _direction) - _min) / _span;
    }

    // Splits the polygon at the given time into the part below and the part above it.
    private void Split(
        List<UIVertex> polygon,
        float cut,
        List<UIVertex> below,
        List<UIVertex> above)
    {
        below.Clear();
        above.Clear();

        for (int i = 0; i < polygon.Count; i++)
        {
            var current = polygon[i];
            var next = polygon[(i + 1) % polygon.Count];
            float timeCurrent = TimeOf(current);
            float timeNext = TimeOf(next);

            // A vertex exactly on the cut goes to both sides, so neither part loses a corner.
            if (timeCurrent <= cut) below.Add(current);
            if (timeCurrent >= cut) above.Add(current);

            // Only edges that strictly cross the cut get a new vertex; an edge touching it already
            // has its vertex on both sides.
            if ((timeCurrent < cut && timeNext > cut) || (timeCurrent > cut && timeNext < cut))
            {
                var crossing = Lerp(current, next, (cut - timeCurrent) / (timeNext - timeCurrent));
                below.Add(crossing);
                above.Add(crossing);
            }
        }
    }

    // In Fixed mode every vertex of the band between two bounds takes the gradient's
    // value at the band's middle.
    private void Emit(List<UIVertex> polygon, float from, float to)
    {
        if (polygon.Count < 3) return;
        bool stepped = _gradient.mode == GradientMode.Fixed;
        // For a band from 0.25 to 0.5 the gradient is sampled once at 0.375.
        var bandColor = stepped ? _gradient.Evaluate((from + to) * 0.5f) : Color.white;

        // The polygon is fanned into triangles from its first corner.
        for (int i = 1; i + 1 < polygon.Count; i++)
        {
            _output.Add(Colored(polygon[0], stepped, bandColor));
            _output.Add(Colored(polygon[i], stepped, bandColor));
            _output.Add(Colored(polygon[i + 1], stepped, bandColor));
        }
    }

    // The vertex's own colour is multiplied by the band colour in Fixed mode, otherwise
    // by the gradient at the vertex's position.
    private UIVertex Colored(UIVertex vertex, bool stepped, Color bandColor)
    {
        var source = stepped
            ? bandColor
            : _gradient.Evaluate(Mathf.Clamp01(TimeOf(vertex)));
        vertex.color = (Color)vertex.color * source;
        return vertex;
    }

    private static UIVertex Lerp(UIVertex a, UIVertex b, float t)
    {
        var vertex = a;
        vertex.position = Vector3.LerpUnclamped(a.position, b.position, t);
        vertex.normal = Vector3.LerpUnclamped(a.normal, b.normal, t);
        vertex.tangent = Vector4.LerpUnclamped(a.tangent, b.tangent, t);
        vertex.color = Color32.LerpUnclamped(a.color, b.color, t);
        vertex.uv0 = Vector4.LerpUnclamped(a.uv0, b.uv0, t);
        vertex.uv1 = Vector4.LerpUnclamped(a.uv1, b.uv1, t);
        vertex.uv2 = Vector4.LerpUnclamped(a.uv2, b.uv2, t);
        vertex.uv3 = Vector4.LerpUnclamped(a.uv3, b.uv3, t);
        return vertex;
    }

    /// <summary>
    /// Shared static buffers avoid allocating per mesh; they assume meshes are modified one at a
    /// time on one thread.
    /// </summary>
    private static readonly List<UIVertex> _stream = new List<UIVertex>();
    private static readonly List<UIVertex> _output = new List<UIVertex>();
    private static readonly List<float> _cuts = new List<float>();
    private static List<UIVertex> _remaining = new List<UIVertex>();
    private static List<UIVertex> _above = new List<UIVertex>();
    private static readonly List<UIVertex> _below = new List<UIVertex>();
}
