/*
 * Draws an actor's range as a child object scaled to twice the range, and fades its color and
 * alpha toward what pluggable strategies request. In each Update an optional
 * TargetRangeStatusTracker checks the target first. Then, if rendering is enabled, the
 * IRangeDisplayColorSetter supplies a color and the IRangeDisplayVisibility supplies visibility; a
 * missing strategy yields null and leaves the display unchanged. Color and alpha fade in separate
 * coroutines, and each keeps the other's channel. A fade restarts only when its requested target
 * changes. The range comes from an IRangeDisplayValue and is reapplied whenever that value raises
 * OnRangeUpdated.
 */
using System;
using System.Collections;
using UnityEngine;

public class RangeDisplay : MonoBehaviour
{
	//USING UNITY UNITS
	
	private const float RANGE_COROUTINE_DURATION = 0.5f;
	/// <summary>
	/// Material properties: the base color, which carries alpha, and the base texture.
	/// </summary>
	private const string COLOR_PROPERTY_NAME = "_BaseColor";
    private const string MATERIAL_TEXTURE_NAME = "_BaseMap";

	public Actor Owner => _owner;
	public TargetRangeStatusTracker TargetRangeStatusTracker => _targetRangeStatusTracker;

	/// <summary>
	/// Independent switches: tracking gates the tracker update, and rendering gates color and alpha
	/// polling; both start on.
	/// </summary>
	private bool _enabledRender = true;
	private bool _enabledTracking = true;
	
	private Coroutine         _rangeCoroutine;
	private Actor             _owner;
	private float             _fadeTime;
	/// <summary>
	/// 1 while fading or faded in, 0 while fading or faded out; it starts at 0, so the first
	/// visible request fades in.
	/// </summary>
	private float             _targetAlpha;
	private GameObject        _display;
	private Renderer          _renderer;
	private Color             _previousColor;
	private Color             _targetColor;
	/// <summary>
	/// Kept as enumerators so the running fade can be stopped before a new one starts.
	/// </summary>
	private IEnumerator       _colorCoroutine;
	private IEnumerator       _alphaCoroutine;
	private IRangeDisplayValue _rangeDisplayValue;
	private IRangeDisplayVisibility _rangeVisibility;
	private IRangeDisplayColorSetter _colorSetter;
	private TargetRangeStatusTracker _targetRangeStatusTracker;
	
	// METHODS ---------------------------------------------------------------------
	private void Awake()
	{
		_owner = GetComponent<Actor>();
		AttackRangeDisplayConfig attackRangeDisplayConfig = ResourcesFactory.Get<AttackRangeDisplayConfig>("AttackRangeDisplayConfig");
		// Must be read before InitializeRenderDisplay, which passes it to the first enumerators.
		_fadeTime = attackRangeDisplayConfig.fadeTime;

		InitializeRenderDisplay();
        // Needs _renderer, so it must follow InitializeRenderDisplay.
        SetSprite(ResourcesFactory.Get<Texture>("RangedRangeDisplay"));
	}
	//--------------------------------------------------------------------
	private void Update()
	{
		if (_enabledTracking)
		{
			_targetRangeStatusTracker?.UpdateState();
		}
		
		if (!_enabledRender)
			return;
		
		
		SetRangeDisplayColor(_colorSetter?.GetRangeDisplayColor());
		SetAlphaVisibility(_rangeVisibility?.IsVisible());
	}
	//--------------------------------------------------------------------
	private void InitializeRenderDisplay()
	{
		// Parented to this object so it follows the owner; its scale holds the range (see
		// SetRange).
		_display = Instantiate(ResourcesFactory.Get<GameObject>("AttackArea"), transform);
		_renderer = _display.GetComponent<Renderer>();
		// Created but not started, so the first StopCoroutine call in the fade methods has a
		// non-null enumerator.
		_alphaCoroutine = GoFromCurrentAlphaTo(_fadeTime, 1);
		_colorCoroutine = GoFromCurrentColorTo(_targetColor, _previousColor, _fadeTime);
	}
	//--------------------------------------------------------------------
	public void DisableRender()
	{
		_enabledRender = false;
	}
	//--------------------------------------------------------------------
	public void EnableRender()
	{
		_enabledRender = true;
	}
	//--------------------------------------------------------------------
	public void DisableTracking()
	{
		_enabledTracking = false;
	}
	//--------------------------------------------------------------------
	public void EnableTracking()
	{
		_enabledTracking = true;
	}
	//--------------------------------------------------------------------
	public void Disable()
	{
		_enabledTracking = false;
		_enabledRender = false;
	}
	//--------------------------------------------------------------------
	public void Enable()
	{
		_enabledTracking = true;
		_enabledRender = true;
	}
	//--------------------------------------------------------------------
	public void SetTargetRangeStatusTracker(TargetRangeStatusTracker targetRangeStatusTracker)
	{
		_targetRangeStatusTracker = targetRangeStatusTracker;
	}
	//--------------------------------------------------------------------
	public void SetRange(IRangeDisplayValue rangeDisplayValue)
	{
		_rangeDisplayValue = rangeDisplayValue;
		// The float SetRange overload is subscribed, so later range changes rescale the display
		// directly; each call adds another subscription on the value passed.
		rangeDisplayValue.OnRangeUpdated += SetRange;
		SetRange(_rangeDisplayValue.GetRange());
	}
	//--------------------------------------------------------------------
	public void SetRangeWithCoroutine(float newRangeInUnityUnits)
	{
		// Only one range animation runs at a time; a new one starts from the current scale.
		if (_rangeCoroutine != null)
		{
			StopCoroutine(_rangeCoroutine);
		}
		_rangeCoroutine = StartCoroutine(UpdateRangeCoroutine(newRangeInUnityUnits));
	}

	//--------------------------------------------------------------------
	private IEnumerator UpdateRangeCoroutine(float targetRangeInUnityUnits)
	{
		// Scale stores twice the range, so halving it recovers the current range.
		float initialRange = _display.transform.localScale.x / 2;
		float targetRange = targetRangeInUnityUnits;
		float timeElapsed = 0;

		while (timeElapsed < RANGE_COROUTINE_DURATION)
		{
			timeElapsed += Time.deltaTime;
			// Lerp clamps its factor, so a frame that overshoots the duration still stops at the
			// target; e.g. from 3 to 5, 0.25 s in, the range is 4.
			float currentRange = Mathf.Lerp(initialRange, targetRange, timeElapsed / RANGE_COROUTINE_DURATION);
 
			SetRange(currentRange);
			yield return null;
		}

		// Sets the exact target even if no frame ran.
		SetRange(targetRange);
		_rangeCoroutine = null;
	}
	//--------------------------------------------------------------------
	private void SetRange(float rangeInUnityUnits)
	{
		// Range is a radius and the scale holds the diameter, e.g. range 3 gives scale 6 on every
		// axis.
		float newFactorRange = rangeInUnityUnits * 2;
		_display.transform.localScale = new Vector3( newFactorRange, newFactorRange, newFactorRange);
	}
	//--------------------------------------------------------------------
	public float GetRange()
	{
		// Reads the value source, not the scale, so it can differ from what is drawn while
		// SetRangeWithCoroutine animates; SetRange(IRangeDisplayValue) must have been called
		// first.
		return _rangeDisplayValue.GetRange();
	}
	//---------------------------------------------------------------------
	public float GetDistanceToTarget(Actor owner, Actor target)
	{
		// Uses the same EasingUtil.EspaceUniToLol conversion that callers apply to GetRange, so
		// both sides of their comparisons share one unit.
		return EasingUtil.EspaceUniToLol(Vector3.Distance(owner.transform.position, target.transform.position));
	}
	//--------------------------------------------------------------------
	public void SetColor(Color color)
	{
		// Writes all four channels, alpha included.
		_renderer.material.SetColor(COLOR_PROPERTY_NAME, color);
	}
	//--------------------------------------------------------------------
	private Color GetColor()
	{
		return _renderer.material.GetColor(COLOR_PROPERTY_NAME);
	}
	//--------------------------------------------------------------------
	public void SetColorSetter(IRangeDisplayColorSetter colorSetter)
	{
		_colorSetter = colorSetter;
	}
	//--------------------------------------------------------------------
	private void SetMaterialColorAndAlpha(Color color, float alpha)
	{
		var newColor = new Color(color.r, color.g, color.b, alpha);
		SetColor(newColor);
	}
	//--------------------------------------------------------------------
	private float GetColorHue(Color color)
	{
		float hue, sat, val;
		Color.RGBToHSV(color, out hue, out sat, out val);
		return hue;
	}
	//--------------------------------------------------------------------
	public bool IsStateVisible()
	{
		// True only while the alpha target is exactly 1, however far the fade has got.
		if (_targetAlpha != 1)
		{
			return false;
		}

		return true;
	}
    //--------------------------------------------------------------------
    public void SetSprite(Texture texture) {
        _renderer.material.SetTexture(MATERIAL_TEXTURE_NAME, texture);
    }
    //--------------------------------------------------------------------
    public void SetVisibilityType(IRangeDisplayVisibility visibility)
	{
		_rangeVisibility = visibility;
	}
	//--------------------------------------------------------------------
	private void SetAlphaVisibility(bool? isVisible)
	{
		// Null (no visibility strategy) leaves alpha as it is.
		if(isVisible.HasValue)
		{
			if(isVisible == true)
				SetAlphaVisible();
			else
				SetAlphaInvisible();
		}
	}
	//--------------------------------------------------------------------
	public void SetVisible(bool isVisible)
    {
		// Unity's overloaded equality treats a destroyed component as null, so calls after
		// destruction do nothing.
		if (this == null)
		{
			return;
		}

		// Only the target changes here; no fade starts, and the display object is switched on or
		// off directly.
		_targetAlpha = isVisible ? 1.0f : 0.0f;

		if (_display != null)
        {
			_display.SetActive(isVisible);
		}
    }
	
	//--------------------------------------------------------------------
	public void SetInvisible()
	{
		// Alpha drops to 0 at once, and _targetAlpha is left as it was.
		SetMaterialColorAndAlpha(GetColor(), 0);
	}
	//--------------------------------------------------------------------
	private IEnumerator GoFromCurrentAlphaTo(float fadeTime, float targetAlpha)
	{
		var startingAlpha = GetColor().a;
		var time = 0f;
		// Duration scales with how far alpha must move, e.g. fadeTime 0.5 from alpha 0.4 to 1
		// takes 0.3 s; at zero distance the loop is skipped.
		var maxTime = Mathf.Lerp(0f, fadeTime, Mathf.Abs(targetAlpha - startingAlpha));
		while (time < maxTime)
		{
			var percent = time / maxTime;
			var currentAlpha = Mathf.Lerp(startingAlpha, targetAlpha, percent);
			// Color is read back each frame so a concurrent color fade is kept while only alpha
			// changes.
			SetMaterialColorAndAlpha(GetColor(), currentAlpha);
			time += Time.deltaTime;
			yield return null;
		}
		SetMaterialColorAndAlpha(GetColor(), targetAlpha);
	}
	//--------------------------------------------------------------------
	private IEnumerator GoFromCurrentColorTo(Color targetColor, Color previousColor, float fadeTime)
	{
		var startingColor = GetColor();
		// The duration is fadeTime scaled by the share of the hue step from the previous target
		// that remains from the current color, capped at 1 by Lerp. E.g. previous hue 0, target
		// 0.3 and current 0.15 give half of fadeTime.
		float maxHueBetweenColorsGoingFromPreviousColorToTargetColor = Math.Abs(GetColorHue(previousColor) - GetColorHue(targetColor));
		float maxHueBetweenColorsGoingFromCurrentColorToTargetColor = Math.Abs(GetColorHue(GetColor()) - GetColorHue(targetColor));
		
		var time = 0f;
		var maxTime = Mathf.Lerp(0f, fadeTime, maxHueBetweenColorsGoingFromCurrentColorToTargetColor / maxHueBetweenColorsGoingFromPreviousColorToTargetColor);
		
		while (time < maxTime) 
		{
			var percent = time / maxTime;
			var currentColor = Color.Lerp(startingColor, targetColor, percent);
			// Alpha is read back each frame so a concurrent alpha fade is not overwritten.
			SetMaterialColorAndAlpha(currentColor, GetColor().a);
			time += Time.deltaTime;
			yield return null;
		}
		SetMaterialColorAndAlpha(targetColor, GetColor().a);
	}
	//--------------------------------------------------------------------
	private void SetAlphaVisible()
	{
		// Skipped when already fading or faded in, so polling in each Update does not restart the
		// fade.
		if (_targetAlpha >= 1)
		{
			return;
		}
        
		StopCoroutine(_alphaCoroutine);
		_targetAlpha = 1;
		_alphaCoroutine = GoFromCurrentAlphaTo(_fadeTime, _targetAlpha);
		StartCoroutine(_alphaCoroutine);
	}
	//--------------------------------------------------------------------
	private void SetAlphaInvisible()
	{
		// Mirror of SetAlphaVisible, for fading out.
		if (_targetAlpha <= 0)
		{
			return;
		}
        
		StopCoroutine(_alphaCoroutine);
		_targetAlpha = 0;
		_alphaCoroutine = GoFromCurrentAlphaTo(_fadeTime, _targetAlpha);
		StartCoroutine(_alphaCoroutine);
	}
	//--------------------------------------------------------------------
	private void SetRangeDisplayColor(Color? color)
	{
		//jump if target is the same than current color or target is null
		if (_targetColor == color || !color.HasValue)
		{
			return;
		}

		// The old target is kept so the next fade's duration can be scaled by hue distance.
		StopCoroutine(_colorCoroutine);
		_previousColor = _targetColor ;
		_targetColor   = color.Value;
		_colorCoroutine  = GoFromCurrentColorTo(_targetColor, _previousColor, _fadeTime);
		StartCoroutine(_colorCoroutine);
	}
}
