/*
 * Shows a SliderBase value as a radial Image fill and turns the fill by the same fraction of a
 * full circle.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadialSlider : SliderBase
{
    [SerializeField] private Image _fill;
    protected override void SetValue()
    {
        if (_fill)
        {
            _fill.fillAmount = maxValue == minValue ? 1 : (_value - minValue) / (maxValue - minValue);
            // Rotation is negative, so a 0.25 fill turns the image -90 degrees around z.
            _fill.transform.localEulerAngles = new Vector3(0, 0, -_fill.fillAmount * 360);
        }
    }
}
