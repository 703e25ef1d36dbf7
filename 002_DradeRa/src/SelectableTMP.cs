/*
 * A Selectable that shows its state by recoloring a TextMeshPro text with the colors block and
 * raises onClick on a left-button press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class SelectableTMP : Selectable
{
	public UnityEvent onClick;

	TextMeshProUGUI _tmp;

	protected override void Awake()
	{
		base.Awake();
		_tmp = GetComponent<TextMeshProUGUI>();
	}

    protected override void DoStateTransition(SelectionState state, bool instant)
	{
		// Skips recoloring while the object is inactive in the hierarchy.
		if (!gameObject.activeInHierarchy)
			return;

		switch (state)
		{
			case SelectionState.Normal:
				_tmp.color = colors.normalColor;
				break;
			case SelectionState.Highlighted:
				_tmp.color = colors.highlightedColor;
				break;
			case SelectionState.Pressed:
				// A pressed text keeps the normal color, with no distinct pressed tint.
				_tmp.color = colors.normalColor;
				// onClick fires only if the left mouse button went down this frame, so a Pressed
				// state reached without that press raises nothing.
				if (Input.GetMouseButtonDown(0))
					onClick.Invoke();
				break;
			case SelectionState.Selected:
				_tmp.color = colors.normalColor;
				break;
			case SelectionState.Disabled:
				_tmp.color = colors.disabledColor;
				break;
			default:
				break;
		}
	}
}
