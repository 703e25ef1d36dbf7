// Stand-in for Unity's UnityEngine.UI.CanvasScaler, GraphicRaycaster, Mask and RectMask2D: they keep
// their settings; the raycaster finds the graphics under a screen point for EventSystem.RaycastAll.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] float m_MatchWidthOrHeight;
        [SerializeField] float m_ScaleFactor = 1f;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = Mathf.Max(0.01f, value); }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public override Camera eventCamera
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            }
        }

        // Every active raycast-target graphic under this canvas that contains the point; depth is its
        // place in drawing order, so later siblings come out on top.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            int depth = 0;
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                depth++;
                if (!graphic.raycastTarget || !graphic.IsActive() || !graphic.Raycast(eventData.position, eventCamera)) continue;
                if (!PassesMasks(graphic.transform, eventData.position)) continue;
                resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, module = this, depth = depth, screenPosition = eventData.position });
            }
        }

        bool PassesMasks(Transform t, Vector2 position)
        {
            for (; t != null && t != transform; t = t.parent)
            {
                if (t.GetComponent<CanvasGroup>() is CanvasGroup group && !group.blocksRaycasts) return false;
                bool clips = (t.GetComponent<Mask>() is Mask mask && mask.enabled) || (t.GetComponent<RectMask2D>() is RectMask2D rectMask && rectMask.enabled);
                if (clips && !RectTransformUtility.RectangleContainsScreenPoint((RectTransform)t, position, eventCamera)) return false;
            }
            return true;
        }
    }

    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
    }

    public class RectMask2D : UIBehaviour { }
}
