/*
 * Shows a SliderBase value as a horizontal fill by moving the fill RectTransform's right anchor.
 */
using UnityEngine;

public class LinealSlider : SliderBase
{
    [SerializeField] private RectTransform _fill;
    protected override void SetValue()
    {
        if (_fill)
        {
            var aMax = _fill.anchorMax;
            // Normalizes into 0..1, e.g. min 0, max 10, value 2.5 gives anchor x 0.25; equal
            // bounds show full.
            aMax.x = maxValue == minValue ? 1 : (_value - minValue) / (maxValue - minValue);
            _fill.anchorMax = aMax;
        }
    }
}
