/*
 * A Selectable that shows its state by recoloring a legacy UI Text with the colors block and
 * raises onClick when it enters the Pressed state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Text))]
public class SelectableText : Selectable
{
    public UnityEvent onClick;

    Text text;

    protected override void Awake()
    {
        base.Awake();
        text = GetComponent<Text>();
    }
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // Skips recoloring while the object is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy)
            return;

        switch (state)
        {
            case SelectionState.Normal:
                text.color = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                text.color = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                text.color = colors.normalColor;
                // Unlike SelectableTMP, this checks no mouse input, so every Pressed transition
                // applied here raises onClick.
                onClick.Invoke();
                break;
            case SelectionState.Selected:
                text.color = colors.normalColor;
                break;
            case SelectionState.Disabled:
                text.color = colors.disabledColor;
                break;
            default:
                break;
        }
    }
}
