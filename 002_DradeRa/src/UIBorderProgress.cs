using UnityEngine;
using UnityEngine.UI;

// Drains a border around a Graphic by feeding the `_Fill` progress and the rect size to its
// material. The material is instanced per component, and the values are mirrored onto the
// material the CanvasRenderer actually renders whenever that is a different instance.
[RequireComponent(typeof(Graphic))]
public class UIBorderProgress : MonoBehaviour
{
    private static readonly int FillId = Shader.PropertyToID("_Fill");
    private static readonly int RectSizeId = Shader.PropertyToID("_RectSize");

    [SerializeField]
    [Range(0f, 1f)]
    private float _progress = 1f;

    private Graphic _graphic;
    private Material _material;

    public float Progress
    {
        get => _progress;
        set
        {
            // Out-of-range values are clamped. Example: 1.4 becomes 1.
            _progress = Mathf.Clamp01(value);
            SetMaterialFloat(FillId, _progress);
        }
    }

    private void Awake()
    {
        _graphic = GetComponent<Graphic>();

        // Instantiate the material so several bars can share a prefab without aliasing.
        _material = new Material(_graphic.material);
        _graphic.material = _material;

        // The layout can settle before this component wakes up.
        ApplyRectSize();
        SetMaterialFloat(FillId, _progress);
    }

    private void OnRectTransformDimensionsChange()
    {
        ApplyRectSize();
    }

    /// <summary>
    /// Before Awake has created the instance, _material is null and this does nothing.
    /// </summary>
    private void OnValidate()
    {
        SetMaterialFloat(FillId, _progress);
    }

    // Passes the rectangle's real size to the shader.
    private void ApplyRectSize()
    {
        if (!_material)
        {
            return;
        }

        // Rect size in local units. Example: a 200×40 rect sends (200, 40, 0, 0).
        var size = ((RectTransform)transform).rect.size;
        SetMaterialVector(RectSizeId, new Vector4(size.x, size.y));
    }

    private void SetMaterialFloat(int id, float value)
    {
        if (!_material)
        {
            return;
        }

        _material.SetFloat(id, value);
        RenderedMaterial()?.SetFloat(id, value);
    }

    /// <summary>
    /// No null check here. The only caller, ApplyRectSize, checks first.
    /// </summary>
    private void SetMaterialVector(int id, Vector4 value)
    {
        _material.SetVector(id, value);
        RenderedMaterial()?.SetVector(id, value);
    }

    // The instance the CanvasRenderer is rendering, or null when there is none or it is this
    // component's own material.
    private Material RenderedMaterial()
    {
        // The canvas renderer can draw a modified copy of the material, such as the stencil copy
        // made for masking. The values are mirrored onto that copy so it shows them too.
        var rendered = _graphic.canvasRenderer.materialCount > 0
            ? _graphic.canvasRenderer.GetMaterial()
            : null;
        return rendered && rendered != _material ? rendered : null;
    }

    private void OnDestroy()
    {
        if (_material)
        {
            // Destroys only the instance made in Awake. The material it was copied from is left
            // alone.
            Destroy(_material);
        }
    }
}
