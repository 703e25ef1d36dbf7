// Stand-in for Unity's UnityEngine.UI.ScrollRect: keeps its content, viewport and settings, moves
// the content by the drags and scrolls sent to it, and reads and sets the normalized scroll
// position from the content's offset (no inertia: the host's frame loop runs no physics for it).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get; set; }

        RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // How far the content reaches past the view on each axis.
        Vector2 hiddenSize
        {
            get
            {
                if (m_Content == null || viewRect == null) return Vector2.zero;
                Vector2 size = m_Content.rect.size - viewRect.rect.size;
                return new Vector2(Mathf.Max(0f, size.x), Mathf.Max(0f, size.y));
            }
        }

        // 0 at the bottom and 1 at the top; the content moves up by (1 - value) of what is hidden.
        public float verticalNormalizedPosition
        {
            get => hiddenSize.y <= 0f || m_Content == null ? 1f : 1f - m_Content.anchoredPosition.y / hiddenSize.y;
            set
            {
                if (m_Content == null) return;
                m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, (1f - value) * hiddenSize.y);
                m_OnValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, value));
            }
        }

        // 0 at the left and 1 at the right; the content moves left by value of what is hidden.
        public float horizontalNormalizedPosition
        {
            get => hiddenSize.x <= 0f || m_Content == null ? 0f : -m_Content.anchoredPosition.x / hiddenSize.x;
            set
            {
                if (m_Content == null) return;
                m_Content.anchoredPosition = new Vector2(-value * hiddenSize.x, m_Content.anchoredPosition.y);
                m_OnValueChanged.Invoke(new Vector2(value, verticalNormalizedPosition));
            }
        }

        public void StopMovement() => velocity = Vector2.zero;

        void Move(Vector2 delta)
        {
            if (m_Content == null) return;
            if (!m_Horizontal) delta.x = 0f;
            if (!m_Vertical) delta.y = 0f;
            Vector2 position = m_Content.anchoredPosition + delta;
            if (m_MovementType != MovementType.Unrestricted)
                position = new Vector2(Mathf.Clamp(position.x, -hiddenSize.x, 0f), Mathf.Clamp(position.y, 0f, hiddenSize.y));
            m_Content.anchoredPosition = position;
            m_OnValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
        }

        public virtual void OnBeginDrag(PointerEventData eventData) => StopMovement();
        public virtual void OnDrag(PointerEventData eventData) { if (IsActive()) Move(eventData.delta); }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        // The wheel moves the content up by the scroll delta; a positive y scrolls towards the top.
        public virtual void OnScroll(PointerEventData eventData)
        {
            if (!IsActive()) return;
            Vector2 delta = eventData.scrollDelta;
            delta.y *= -1f;
            Move(delta * m_ScrollSensitivity);
        }
    }
}
