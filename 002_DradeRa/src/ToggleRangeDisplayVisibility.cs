/*
 * Visibility rule with a manual on/off state, flipped by FlipState or once after a delay by
 * FlipVisibilityStateAfterSeconds.
 */
using System.Collections;
using UnityEngine;

public class ToggleRangeDisplayVisibility : AbstractRangeDisplayVisibility
{
	private bool             _isVisible = true;
	private const float TIME_SHOWING_RANGE = 2.5f;

	public ToggleRangeDisplayVisibility(RangeDisplay rangeDisplay, bool initialVisibilityValue = true) : base(rangeDisplay)
	{
		_isVisible = initialVisibilityValue;
	}

	public override bool IsVisible()
	{
		return _isVisible;
	}

	public void FlipState()
	{
		_isVisible = !_isVisible;
	}

	public IEnumerator FlipVisibilityStateAfterSeconds(float displayTime = TIME_SHOWING_RANGE)
	{
		// This class is not a MonoBehaviour, so the caller must run this through StartCoroutine;
		// the default delay is 2.5 s.
		yield return new WaitForSeconds(displayTime);
		FlipState();
	}
}
