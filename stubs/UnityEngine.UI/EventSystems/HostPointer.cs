// Part of the UnityEngine.EventSystems stand-in, for the host in place of Unity's input module:
// sends a click, enter, exit, drag or scroll to a GameObject by calling the handler interfaces
// that its components (or, for press, click, drag and scroll, its nearest parent that handles them) implement.
namespace UnityEngine.EventSystems
{
    public static class HostPointer
    {
        static PointerEventData NewData(GameObject target, Vector2 position)
        {
            var data = new PointerEventData(EventSystem.current) { position = position, button = PointerEventData.InputButton.Left };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = position };
            return data;
        }

        static Vector2 ScreenPosition(GameObject target) => target != null ? (Vector2)target.transform.position : Vector2.zero;

        // Enter on the object and each of its parents, as the pointer moves onto it.
        public static void Enter(GameObject target)
        {
            PointerEventData data = NewData(target, ScreenPosition(target));
            for (Transform t = target.transform; t != null; t = t.parent)
                ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
        }

        public static void Exit(GameObject target)
        {
            PointerEventData data = NewData(target, ScreenPosition(target));
            for (Transform t = target.transform; t != null; t = t.parent)
                ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, data, (h, d) => h.OnPointerExit((PointerEventData)d));
        }

        // Press, release and click on the object: Button.onClick, Toggle and EventTrigger fire from here.
        public static void Click(GameObject target) => Click(target, ScreenPosition(target));

        public static void Click(GameObject target, Vector2 position)
        {
            PointerEventData data = NewData(target, position);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            ExecuteEvents.Execute<IPointerUpHandler>(pressed ?? clickHandler, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            ExecuteEvents.Execute<IPointerClickHandler>(clickHandler, data, (h, d) => h.OnPointerClick((PointerEventData)d));
        }

        // Clicks the topmost UI object under a screen position, found by EventSystem.RaycastAll; false if none.
        public static bool ClickAt(Vector2 position)
        {
            var results = new System.Collections.Generic.List<RaycastResult>();
            EventSystem.current?.RaycastAll(new PointerEventData(EventSystem.current) { position = position }, results);
            if (results.Count == 0) return false;
            Click(results[0].gameObject, position);
            return true;
        }

        // Begin, drag in the given number of steps, and end, moving from one screen position to another.
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps = 1)
        {
            PointerEventData data = NewData(target, from);
            GameObject dragged = ExecuteEvents.GetEventHandler<IDragHandler>(target) ?? ExecuteEvents.GetEventHandler<IBeginDragHandler>(target);
            if (dragged == null) return;
            ExecuteEvents.Execute<IBeginDragHandler>(dragged, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
            data.dragging = true;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 next = Vector2.Lerp(from, to, (float)i / steps);
                data.delta = next - data.position;
                data.position = next;
                ExecuteEvents.Execute<IDragHandler>(dragged, data, (h, d) => h.OnDrag((PointerEventData)d));
            }
            data.dragging = false;
            ExecuteEvents.Execute<IEndDragHandler>(dragged, data, (h, d) => h.OnEndDrag((PointerEventData)d));
        }

        public static void Scroll(GameObject target, Vector2 scrollDelta)
        {
            PointerEventData data = NewData(target, ScreenPosition(target));
            data.scrollDelta = scrollDelta;
            ExecuteEvents.ExecuteHierarchy<IScrollHandler>(target, data, (h, d) => h.OnScroll((PointerEventData)d));
        }
    }
}
