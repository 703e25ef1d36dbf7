// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: a UI component that keeps its
// colour, material and raycast target. Drawing is the host's: the mesh is built by the component's
// own OnPopulateMesh and the mesh modifiers beside it when UpdateGeometry is asked for.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        RectTransform m_RectTransform;
        CanvasRenderer m_CanvasRenderer;

        public virtual Color color
        {
            get => m_Color;
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => m_RectTransform != null ? m_RectTransform : (m_RectTransform = GetComponent<RectTransform>());

        public Canvas canvas => GetComponentInParent<Canvas>();

        public CanvasRenderer canvasRenderer => m_CanvasRenderer != null ? m_CanvasRenderer
            : (m_CanvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>());

        public virtual Material material
        {
            get => m_Material;
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }

        public virtual Material materialForRendering => material;

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        // Builds the mesh as Unity's canvas update does: OnPopulateMesh, then each IMeshModifier.
        public virtual void UpdateGeometry()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (IMeshModifier modifier in GetComponents<IMeshModifier>())
                if (!(modifier is Behaviour behaviour) || behaviour.isActiveAndEnabled)
                    modifier.ModifyMesh(vh);
        }

        // A quad over the rect in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform != null ? rectTransform.rect : default;
            UIVertex vert = UIVertex.simpleVert;
            vert.color = color;
            vh.Clear();
            vert.position = new Vector3(r.xMin, r.yMin); vert.uv0 = new Vector4(0, 0); vh.AddVert(vert);
            vert.position = new Vector3(r.xMin, r.yMax); vert.uv0 = new Vector4(0, 1); vh.AddVert(vert);
            vert.position = new Vector3(r.xMax, r.yMax); vert.uv0 = new Vector4(1, 1); vh.AddVert(vert);
            vert.position = new Vector3(r.xMax, r.yMin); vert.uv0 = new Vector4(1, 0); vh.AddVert(vert);
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        // The tint a Selectable's state puts over the colour (Unity fades the canvas renderer's colour to it).
        public Color crossFadeColor { get; private set; } = Color.white;

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) =>
            crossFadeColor = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, crossFadeColor.a);

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            crossFadeColor = new Color(crossFadeColor.r, crossFadeColor.g, crossFadeColor.b, alpha);

        public virtual bool Raycast(Vector2 sp, Camera eventCamera) =>
            rectTransform != null && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }
}
