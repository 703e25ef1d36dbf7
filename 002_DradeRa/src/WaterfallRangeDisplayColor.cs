/*
 * Picks the range display's color from the target's distance. Inside the converted range it
 * returns the configured inside color. Beyond it, a list of bands, each a range added to the base
 * range, gives further colors, and past the outermost band that band's color is kept. The list
 * stays sorted by ascending range, so lastColorInRange is the outermost band. Initialize must run
 * before AddWaterfall, since it creates the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class WaterfallRangeDisplayColor : IRangeDisplayColorSetter
{
	public ColorInRange lastColorInRange;
	public Color         targetColor;

	private Actor                    _owner;
	private Actor                    _target;
	private Color                    _insideRangeColor;
	private List<ColorInRange>       _colorOnRangeWaterfall;
	private Color                    _previousColor;
	private RangeDisplay             _rangeDisplay;

// METHODS ---------------------------------------------------------------------
	public void Initialize(RangeDisplay rangeDisplay, Actor target)
	{
		_rangeDisplay = rangeDisplay;
		_owner        = _rangeDisplay.Owner;
		_target       = target;

		AttackRangeDisplayConfig attackRangeDisplayConfig = ResourcesFactory.Get<AttackRangeDisplayConfig>("AttackRangeDisplayConfig");
		
		_insideRangeColor = attackRangeDisplayConfig.insideRangeColor;
		_colorOnRangeWaterfall = new List<ColorInRange>();
		// Before any band is added this holds the base range and the inside color;
		// IsInsideWaterfall and WaterfallRangeDisplayVisibility ignore its range while the list is
		// empty.
		lastColorInRange = new((int)rangeDisplay.GetRange(), _insideRangeColor);
		// With an empty list this is always the inside color.
		targetColor  = GetWaterfallColor();
		_previousColor = targetColor;
		// Paints the material at once, so the display shows the inside color before any fade runs.
		_rangeDisplay.SetColor(_insideRangeColor);
	}
//---------------------------------------------------------------------
	public Color GetRangeDisplayColor()
	{
		if (IsInsideWaterfall())
		{
			return GetWaterfallColor();
		}

		return lastColorInRange.color;
	}
//---------------------------------------------------------------------
	public void AddWaterfall(int range, Color color)
	{
		ColorInRange colorInRange = new(range, color);
		_colorOnRangeWaterfall.Add(colorInRange);
		// A descending sort followed by Reverse leaves the list ascending, so GetWaterfallColor
		// meets the nearest band first and [^1] is the outermost.
		_colorOnRangeWaterfall = _colorOnRangeWaterfall.OrderByDescending(wf => wf.range).ToList();
		_colorOnRangeWaterfall.Reverse();
		lastColorInRange = _colorOnRangeWaterfall[^1];
	}
//---------------------------------------------------------------------
	public void AddWaterfall(ColorInRange[] waterfall)
	{
		for (int i = 0; i < waterfall.Length; i++)
		{
			_colorOnRangeWaterfall.Add(waterfall[i]);
		}

		_colorOnRangeWaterfall = _colorOnRangeWaterfall.OrderByDescending(wf => wf.range).ToList();
		_colorOnRangeWaterfall.Reverse();
		lastColorInRange = _colorOnRangeWaterfall[^1];
	}
//---------------------------------------------------------------------
	private bool IsInsideWaterfall()
	{
		// With no bands only the base range counts.
		float lastColorRange = _colorOnRangeWaterfall.Count > 0 ? lastColorInRange.range : 0.0f;
		float      rangeInLolUnit   = EasingUtil.EspaceUniToLol(_rangeDisplay.GetRange());
		float      distance         = _rangeDisplay.GetDistanceToTarget(_owner, _target);
		return distance <= rangeInLolUnit + lastColorRange;
	}
//---------------------------------------------------------------------
	private Color GetWaterfallColor()
	{
		float      distance                   = _rangeDisplay.GetDistanceToTarget(_owner, _target);
		float      rangeInLolUnit             = EasingUtil.EspaceUniToLol(_rangeDisplay.GetRange());
		if (distance <= rangeInLolUnit)
		{
			return _insideRangeColor;
		}

		// E.g. converted range 5 with bands 2 and 4: distance 5 gives the inside color, 6 the
		// first band and 8 the second; beyond 9 no band matches.
		for (int i = 0; i < _colorOnRangeWaterfall.Count; i++)
		{
			if (distance <= _colorOnRangeWaterfall[i].range + rangeInLolUnit)
			{
				return _colorOnRangeWaterfall[i].color;
			}
		}
		// Reached only past the outermost band.
		return lastColorInRange.color;
	}
//---------------------------------------------------------------------
	public int GetColorOnRangeWaterfallCount()
	{
		return _colorOnRangeWaterfall.Count;
	}
//---------------------------------------------------------------------
	public int GetLastColorRange()
	{
		// With an empty list this is the base range cast to int rather than a band, which is why
		// callers check the count first.
		return lastColorInRange.range;
	}
}
