// Stand-in for Unity's UnityEngine.UIElements events: the event types the panels register for,
// their propagation flags and the callback delegate.
namespace UnityEngine.UIElements
{
    public enum TrickleDown { NoTrickleDown = 0, TrickleDown = 1 }
    public enum PropagationPhase { None, TrickleDown, AtTarget, BubbleUp }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public interface IEventHandler { }

    public abstract class EventBase
    {
        public IEventHandler target { get; set; }
        public IEventHandler currentTarget { get; internal set; }
        public PropagationPhase propagationPhase { get; internal set; }
        public bool isPropagationStopped { get; private set; }
        public bool isImmediatePropagationStopped { get; private set; }
        public bool isDefaultPrevented { get; private set; }

        // Whether the event goes up the tree after its target; enter and leave events don't.
        protected internal virtual bool bubbles => true;

        public void StopPropagation() => isPropagationStopped = true;
        public void StopImmediatePropagation() { isPropagationStopped = true; isImmediatePropagationStopped = true; }
        public void PreventDefault() => isDefaultPrevented = true;
    }

    public abstract class EventBase<T> : EventBase, System.IDisposable where T : EventBase<T>, new()
    {
        public static T GetPooled() => new T();
        public void Dispose() { }
    }

    public abstract class PointerEventBase<T> : EventBase<T> where T : PointerEventBase<T>, new()
    {
        public int button { get; set; }
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public bool shiftKey { get; set; }
        public bool ctrlKey { get; set; }
        public bool commandKey { get; set; }
    }

    public class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public class ClickEvent : PointerEventBase<ClickEvent> { }
    public class PointerEnterEvent : PointerEventBase<PointerEnterEvent> { protected internal override bool bubbles => false; }
    public class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent> { protected internal override bool bubbles => false; }
    public class MouseEnterEvent : PointerEventBase<MouseEnterEvent> { protected internal override bool bubbles => false; }
    public class MouseLeaveEvent : PointerEventBase<MouseLeaveEvent> { protected internal override bool bubbles => false; }

    public class KeyDownEvent : EventBase<KeyDownEvent>
    {
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool shiftKey { get; set; }
        public bool ctrlKey { get; set; }
    }

    public class FocusInEvent : EventBase<FocusInEvent> { }

    public class AttachToPanelEvent : EventBase<AttachToPanelEvent>
    {
        protected internal override bool bubbles => false;
    }

    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T newValue { get; set; }
    }
}
