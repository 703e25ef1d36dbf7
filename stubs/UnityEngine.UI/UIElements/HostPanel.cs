// Part of the UnityEngine.UIElements stand-in, for the host in place of Unity's input: sends a
// click, pointer enter/leave or key press to an element through the tree, as UI Toolkit would.
namespace UnityEngine.UIElements
{
    public static class HostPanel
    {
        static void Send<T>(VisualElement target, System.Action<T> setup = null) where T : EventBase<T>, new()
        {
            using (T e = EventBase<T>.GetPooled())
            {
                e.target = target;
                setup?.Invoke(e);
                target.SendEvent(e);
            }
        }

        // Pointer down, up and click with the left button: a Button runs clicked, a Toggle flips.
        public static void Click(VisualElement target)
        {
            Send<PointerDownEvent>(target);
            Send<PointerUpEvent>(target);
            Send<ClickEvent>(target);
        }

        // Enter on the element and each of its ancestors, as the pointer moves onto it.
        public static void Enter(VisualElement target)
        {
            for (VisualElement e = target; e != null; e = e.parent)
            {
                Send<PointerEnterEvent>(e);
                Send<MouseEnterEvent>(e);
            }
        }

        public static void Leave(VisualElement target)
        {
            for (VisualElement e = target; e != null; e = e.parent)
            {
                Send<PointerLeaveEvent>(e);
                Send<MouseLeaveEvent>(e);
            }
        }

        // A key press sent to the focused element of the target's panel, or to the target.
        public static void KeyDown(VisualElement target, KeyCode key, char character = '\0', bool ctrl = false, bool shift = false)
        {
            var focused = target.focusController?.focusedElement as VisualElement;
            Send<KeyDownEvent>(focused ?? target, e => { e.keyCode = key; e.character = character; e.ctrlKey = ctrl; e.shiftKey = shift; });
        }
    }
}
