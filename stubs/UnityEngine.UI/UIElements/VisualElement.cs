// Stand-in for Unity's UnityEngine.UIElements.VisualElement, its panel, focus and scheduler:
// a tree of elements that keeps its names, classes, styles and state, finds elements by name
// and class, and sends events through the tree to the callbacks registered on it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public enum PickingMode { Position, Ignore }

    public interface IPanel
    {
        VisualElement visualTree { get; }
        FocusController focusController { get; }
    }

    public class FocusController
    {
        public Focusable focusedElement { get; internal set; }
    }

    public abstract class Focusable : IEventHandler
    {
        public virtual bool focusable { get; set; } = true;
        public abstract void Focus();
        public abstract void Blur();
    }

    public interface IVisualElementScheduledItem
    {
        IVisualElementScheduledItem StartingIn(long delayMs);
        IVisualElementScheduledItem Every(long intervalMs);
        void Pause();
        void Resume();
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action action);
    }

    // The panel of a UIDocument: its root, focus and scheduled actions, run by UIDocument's Update.
    public class Panel : IPanel
    {
        internal class ScheduledItem : IVisualElementScheduledItem
        {
            internal VisualElement element;
            internal Action action;
            internal long dueMs, intervalMs = -1;
            internal bool paused;
            public IVisualElementScheduledItem StartingIn(long delayMs) { dueMs = Panel.NowMs + delayMs; return this; }
            public IVisualElementScheduledItem Every(long intervalMs) { this.intervalMs = intervalMs; return this; }
            public void Pause() => paused = true;
            public void Resume() => paused = false;
        }

        internal static long NowMs => (long)(Time.unscaledTime * 1000f);
        internal static readonly List<ScheduledItem> s_Scheduled = new List<ScheduledItem>();

        public Panel() { visualTree = new VisualElement { name = "rootVisualElement", m_OwnPanel = this }; }

        public VisualElement visualTree { get; }
        public FocusController focusController { get; } = new FocusController();

        // Runs the due actions of the elements that are in this panel.
        public void Update()
        {
            long now = NowMs;
            foreach (ScheduledItem item in s_Scheduled.ToArray())
            {
                if (item.paused || item.dueMs > now || item.element.panel != this) continue;
                if (item.intervalMs < 0) s_Scheduled.Remove(item);
                else item.dueMs = now + item.intervalMs;
                item.action();
            }
        }
    }

    public class VisualElement : Focusable
    {
        class Scheduler : IVisualElementScheduler
        {
            internal VisualElement owner;
            public IVisualElementScheduledItem Execute(Action action)
            {
                var item = new Panel.ScheduledItem { element = owner, action = action, dueMs = Panel.NowMs };
                Panel.s_Scheduled.Add(item);
                return item;
            }
        }

        class Resolved : IResolvedStyle
        {
            internal VisualElement owner;
            public float width => owner.layout.width;
            public float height => owner.layout.height;
        }

        readonly List<VisualElement> m_Children = new List<VisualElement>();
        readonly List<string> m_Classes = new List<string>();
        readonly Dictionary<Type, List<(Delegate callback, Action<EventBase> invoke, TrickleDown phase)>> m_Callbacks = new Dictionary<Type, List<(Delegate, Action<EventBase>, TrickleDown)>>();
        internal Panel m_OwnPanel;
        bool m_EnabledSelf = true;

        public VisualElement()
        {
            focusable = false;
            style = new InlineStyle();
            resolvedStyle = new Resolved { owner = this };
            schedule = new Scheduler { owner = this };
        }

        public string name { get; set; } = string.Empty;
        public IStyle style { get; }
        public IResolvedStyle resolvedStyle { get; }
        public IVisualElementScheduler schedule { get; }
        public object userData { get; set; }
        public string tooltip { get; set; } = string.Empty;
        public PickingMode pickingMode { get; set; } = PickingMode.Position;
        public VisualElement parent { get; private set; }
        public IPanel panel => m_OwnPanel ?? parent?.panel;
        public FocusController focusController => panel?.focusController;

        // The element that Add, Insert, Clear and the indexer work on (a ScrollView's content, for one).
        public virtual VisualElement contentContainer => this;

        public bool visible
        {
            get => style.visibility.value == Visibility.Visible;
            set => style.visibility = value ? Visibility.Visible : Visibility.Hidden;
        }

        public bool enabledInHierarchy => m_EnabledSelf && (parent == null || parent.enabledInHierarchy);
        public void SetEnabled(bool value) => m_EnabledSelf = value;

        // ---- tree ----
        public int childCount => contentContainer == this ? m_Children.Count : contentContainer.childCount;
        public VisualElement this[int index] => contentContainer == this ? m_Children[index] : contentContainer[index];
        public int IndexOf(VisualElement element) => contentContainer == this ? m_Children.IndexOf(element) : contentContainer.IndexOf(element);

        public void Add(VisualElement child) => Insert(childCount, child);

        public void Insert(int index, VisualElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            if (contentContainer != this) { contentContainer.Insert(index, element); return; }
            if (element.parent == this && m_Children.IndexOf(element) < index) index--;
            element.RemoveFromHierarchy();
            m_Children.Insert(Mathf.Clamp(index, 0, m_Children.Count), element);
            element.parent = this;
            if (panel != null) element.SendAttachToPanel();
        }

        // Adds to this element itself, under its own content container (as Unity's hierarchy.Add).
        protected void AddToHierarchy(VisualElement child)
        {
            child.RemoveFromHierarchy();
            m_Children.Add(child);
            child.parent = this;
        }

        public void Remove(VisualElement element)
        {
            if (contentContainer != this) { contentContainer.Remove(element); return; }
            if (element == null || element.parent != this) throw new ArgumentException("This VisualElement is not my child");
            element.RemoveFromHierarchy();
        }

        public void RemoveAt(int index) => Remove(this[index]);

        public void Clear()
        {
            if (contentContainer != this) { contentContainer.Clear(); return; }
            foreach (VisualElement child in m_Children.ToArray()) child.RemoveFromHierarchy();
        }

        public void RemoveFromHierarchy()
        {
            if (parent == null) return;
            if (focusController != null && IsSelfOrAncestorOf(focusController.focusedElement as VisualElement))
                focusController.focusedElement = null;
            parent.m_Children.Remove(this);
            parent = null;
        }

        bool IsSelfOrAncestorOf(VisualElement element)
        {
            for (VisualElement e = element; e != null; e = e.parent) if (e == this) return true;
            return false;
        }

        public void BringToFront()
        {
            if (parent == null) return;
            parent.m_Children.Remove(this);
            parent.m_Children.Add(this);
        }

        public T GetFirstAncestorOfType<T>() where T : class
        {
            for (VisualElement e = parent; e != null; e = e.parent) if (e is T found) return found;
            return null;
        }

        void SendAttachToPanel()
        {
            SendEvent(AttachToPanelEvent.GetPooled());
            foreach (VisualElement child in m_Children.ToArray()) child.SendAttachToPanel();
        }

        // ---- classes and queries ----
        public void AddToClassList(string className) { if (!m_Classes.Contains(className)) m_Classes.Add(className); }

        // This element and all below it, depth first, in order.
        internal IEnumerable<VisualElement> SelfAndDescendants()
        {
            yield return this;
            foreach (VisualElement child in m_Children.ToArray())
                foreach (VisualElement e in child.SelfAndDescendants()) yield return e;
        }

        internal bool Matches(string name, string[] classes) =>
            (string.IsNullOrEmpty(name) || this.name == name) && (classes == null || classes.All(c => c == null || m_Classes.Contains(c)));

        // ---- layout ----
        static float Pixels(StyleLength length) => length.keyword == StyleKeyword.Undefined && length.value.unit == LengthUnit.Pixel ? length.value.value : 0f;

        // The element's box: its set left/top offsets and pixel sizes (there is no layout engine).
        public Rect layout => new Rect(Pixels(style.left), Pixels(style.top), Pixels(style.width), Pixels(style.height));

        public Rect worldBound
        {
            get
            {
                Rect local = layout;
                if (parent == null) return local;
                Rect parentBound = parent.worldBound;
                return new Rect(parentBound.x + local.x, parentBound.y + local.y, local.width, local.height);
            }
        }

        public Vector2 WorldToLocal(Vector2 p) => p - worldBound.position;

        // ---- focus ----
        public override void Focus()
        {
            if (!focusable || focusController == null || !enabledInHierarchy) return;
            Focusable previous = focusController.focusedElement;
            if (previous == this) return;
            focusController.focusedElement = this;
            using (FocusInEvent e = FocusInEvent.GetPooled())
            {
                e.target = this;
                SendEvent(e);
            }
        }

        public override void Blur()
        {
            if (focusController != null && focusController.focusedElement == this) focusController.focusedElement = null;
        }

        // ---- events ----
        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
        {
            if (!m_Callbacks.TryGetValue(typeof(TEventType), out var list)) m_Callbacks[typeof(TEventType)] = list = new List<(Delegate, Action<EventBase>, TrickleDown)>();
            if (list.Exists(c => c.callback.Equals(callback) && c.phase == useTrickleDown)) return;
            list.Add((callback, e => callback((TEventType)e), useTrickleDown));
        }

        void Invoke(EventBase e, bool trickleDownCallbacks)
        {
            if (!m_Callbacks.TryGetValue(e.GetType(), out var list)) return;
            e.currentTarget = this;
            foreach (var (_, invoke, phase) in list.ToArray())
            {
                if (e.isImmediatePropagationStopped) return;
                if ((phase == TrickleDown.TrickleDown) != trickleDownCallbacks && e.propagationPhase != PropagationPhase.AtTarget) continue;
                invoke(e);
            }
        }

        // Trickles down from the root to the target's parent, calls the target, then bubbles up, as
        // UI Toolkit dispatches; a stopped propagation ends it. The target gets the default action last.
        public void SendEvent(EventBase e)
        {
            if (e.target == null) e.target = this;
            var target = (VisualElement)e.target;
            var path = new List<VisualElement>();
            for (VisualElement p = target.parent; p != null; p = p.parent) path.Add(p);

            e.propagationPhase = PropagationPhase.TrickleDown;
            for (int i = path.Count - 1; i >= 0 && !e.isPropagationStopped; i--) path[i].Invoke(e, true);

            if (!e.isPropagationStopped)
            {
                e.propagationPhase = PropagationPhase.AtTarget;
                target.Invoke(e, false);
            }

            if (e.bubbles)
            {
                e.propagationPhase = PropagationPhase.BubbleUp;
                for (int i = 0; i < path.Count && !e.isPropagationStopped; i++) path[i].Invoke(e, false);
            }

            e.propagationPhase = PropagationPhase.None;
            e.currentTarget = null;
            if (!e.isDefaultPrevented) target.ExecuteDefaultAction(e);
        }

        // What the element itself does with an event that reaches it (a Button's click, for one).
        protected virtual void ExecuteDefaultAction(EventBase evt) { }
    }

    public static class UQueryExtensions
    {
        public static VisualElement Q(this VisualElement e, string name = null, params string[] classes) => Q<VisualElement>(e, name, classes);

        public static VisualElement Q(this VisualElement e, string name = null, string className = null) => Q<VisualElement>(e, name, className);

        public static T Q<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement =>
            e.SelfAndDescendants().OfType<T>().FirstOrDefault(x => x.Matches(name, classes));

        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement =>
            Q<T>(e, name, className == null ? null : new[] { className });

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement =>
            new UQueryBuilder<T>(e.SelfAndDescendants().OfType<T>().Where(x => x.Matches(name, className == null ? null : new[] { className })));
    }

    public struct UQueryBuilder<T> where T : VisualElement
    {
        readonly IEnumerable<T> m_Matches;
        internal UQueryBuilder(IEnumerable<T> matches) { m_Matches = matches; }
        public List<T> ToList() => m_Matches.ToList();
    }
}
