// Stand-in for Unity's UnityEngine.UIElements controls: TextElement, Label, Button, the value
// fields (TextField, Toggle, DropdownField, Slider), ScrollView with its Scroller, Foldout and
// TwoPaneSplitView. Each keeps its value and sends a ChangeEvent when the value changes.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum ScrollViewMode { Vertical, Horizontal, VerticalAndHorizontal }
    public enum ScrollerVisibility { Auto, AlwaysVisible, Hidden }
    public enum TwoPaneSplitViewOrientation { Horizontal, Vertical }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is VisualElement element)) return false;
            element.RegisterCallback(callback);
            return true;
        }
    }

    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = string.Empty;
    }

    public class Label : TextElement
    {
        public Label() { }
        public Label(string text) { this.text = text; }
    }

    // Runs clicked when a left click reaches it while it is enabled.
    public class Button : TextElement
    {
        public Button() : this(null) { }
        public Button(Action clickEvent) { clicked += clickEvent; focusable = true; }

        public event Action clicked;

        protected override void ExecuteDefaultAction(EventBase evt)
        {
            if (evt is ClickEvent click && click.button == 0 && enabledInHierarchy) clicked?.Invoke();
        }
    }

    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        TValueType m_Value;

        protected BaseField(string label)
        {
            focusable = true;
            labelElement = new Label(label ?? string.Empty);
            if (!string.IsNullOrEmpty(label)) AddToHierarchy(labelElement);
        }

        public Label labelElement { get; }

        public string label
        {
            get => labelElement.text;
            set
            {
                labelElement.text = value ?? string.Empty;
                if (!string.IsNullOrEmpty(value) && labelElement.parent == null) AddToHierarchy(labelElement);
            }
        }

        public virtual TValueType value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(m_Value, value)) return;
                SetValueWithoutNotify(value);
                using (ChangeEvent<TValueType> e = ChangeEvent<TValueType>.GetPooled())
                {
                    e.newValue = m_Value;
                    e.target = this;
                    SendEvent(e);
                }
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue) => m_Value = newValue;
    }

    // The host types by setting value; with isDelayed the game still sees each value it sets.
    public class TextField : BaseField<string>
    {
        public TextField() : this(null) { }
        public TextField(string label) : base(label) { SetValueWithoutNotify(string.Empty); }

        public bool isDelayed { get; set; }
        public bool multiline { get; set; }
        public string text { get => value; set => this.value = value; }

        public override void SetValueWithoutNotify(string newValue) => base.SetValueWithoutNotify(newValue ?? string.Empty);

        public void SelectAll() { }
    }

    // A click flips the value.
    public class Toggle : BaseField<bool>
    {
        public Toggle() : this(null) { }
        public Toggle(string label) : base(label) { }

        public string text { get; set; }

        protected override void ExecuteDefaultAction(EventBase evt)
        {
            if (evt is ClickEvent click && click.button == 0 && enabledInHierarchy) value = !value;
        }
    }

    // A choice among strings; the host picks one by setting value or index.
    public class DropdownField : BaseField<string>
    {
        public DropdownField() : this((string)null) { }
        public DropdownField(string label) : base(label) { }
        public DropdownField(List<string> choices, string defaultValue) : this(null, choices, defaultValue) { }
        public DropdownField(List<string> choices, int defaultIndex) : this(null, choices, defaultIndex) { }

        public DropdownField(string label, List<string> choices, string defaultValue) : base(label)
        {
            this.choices = choices;
            SetValueWithoutNotify(defaultValue);
        }

        public DropdownField(string label, List<string> choices, int defaultIndex) : base(label)
        {
            this.choices = choices;
            index = defaultIndex;
            SetValueWithoutNotify(value);
        }

        public List<string> choices { get; set; } = new List<string>();

        public int index
        {
            get => choices == null ? -1 : choices.IndexOf(value);
            set
            {
                if (choices != null && value >= 0 && value < choices.Count) this.value = choices[value];
                else this.value = null;
            }
        }
    }

    public class Slider : BaseField<float>
    {
        public Slider() : this(null) { }
        public Slider(string label, float start = 0f, float end = 10f) : base(label) { lowValue = start; highValue = end; }

        public float lowValue { get; set; }
        public float highValue { get; set; }

        public override void SetValueWithoutNotify(float newValue) =>
            base.SetValueWithoutNotify(Mathf.Clamp(newValue, Mathf.Min(lowValue, highValue), Mathf.Max(lowValue, highValue)));
    }

    // A button that repeats its action while held; here a click runs it once.
    public class RepeatButton : TextElement
    {
        readonly Action m_ClickEvent;
        public RepeatButton() { }
        public RepeatButton(Action clickEvent, long delay, long interval) { m_ClickEvent = clickEvent; }

        protected override void ExecuteDefaultAction(EventBase evt)
        {
            if (evt is ClickEvent click && click.button == 0 && enabledInHierarchy) m_ClickEvent?.Invoke();
        }
    }

    public class Scroller : VisualElement
    {
        public Scroller()
        {
            slider = new Slider(null, 0f, float.MaxValue);
            lowButton = new RepeatButton(() => value -= 1f, 250, 30);
            highButton = new RepeatButton(() => value += 1f, 250, 30);
            AddToHierarchy(lowButton);
            AddToHierarchy(slider);
            AddToHierarchy(highButton);
        }

        public Slider slider { get; }
        public RepeatButton lowButton { get; }
        public RepeatButton highButton { get; }
        public float value { get => slider.value; set => slider.value = value; }
    }

    public class ScrollView : VisualElement
    {
        readonly VisualElement m_Content = new VisualElement { name = "unity-content-container" };

        public ScrollView() : this(ScrollViewMode.Vertical) { }

        public ScrollView(ScrollViewMode scrollViewMode)
        {
            mode = scrollViewMode;
            AddToHierarchy(m_Content);
            AddToHierarchy(verticalScroller);
        }

        public override VisualElement contentContainer => m_Content;
        public ScrollViewMode mode { get; set; }
        public Scroller verticalScroller { get; } = new Scroller { name = "unity-scroller--vertical" };
        public ScrollerVisibility verticalScrollerVisibility { get; set; }
        public float mouseWheelScrollSize { get; set; } = 18f;

        // Brings a child into view: the vertical offset becomes the child's top inside the content.
        public void ScrollTo(VisualElement child)
        {
            if (child == null) return;
            verticalScroller.value = child.worldBound.y - m_Content.worldBound.y;
        }
    }

    // The value (expanded) shows or hides its content.
    public class Foldout : BaseField<bool>
    {
        readonly VisualElement m_Content = new VisualElement { name = "unity-content" };

        public Foldout() : base(null)
        {
            AddToHierarchy(m_Content);
            SetValueWithoutNotify(true);
        }

        public override VisualElement contentContainer => m_Content;
        public string text { get => label; set => label = value; }

        public override void SetValueWithoutNotify(bool newValue)
        {
            base.SetValueWithoutNotify(newValue);
            m_Content.style.display = newValue ? DisplayStyle.Flex : DisplayStyle.None;
        }
    }

    public class TwoPaneSplitView : VisualElement
    {
        public TwoPaneSplitView() { }

        public TwoPaneSplitView(int fixedPaneIndex, float fixedPaneStartDimension, TwoPaneSplitViewOrientation orientation)
        {
            this.orientation = orientation;
        }

        public TwoPaneSplitViewOrientation orientation { get; set; }
    }
}
