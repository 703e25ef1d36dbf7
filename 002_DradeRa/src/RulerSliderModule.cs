/*
 * Lights a row of ruler images as a SliderBase value grows: the slider's range is split into equal
 * steps, one per image.
 */
using UnityEngine;
using UnityEngine.UI;

public class RulerSliderModule : SliderModule
{
    [SerializeField] private Image[] _ruler = new Image[0];
    [SerializeField] private Color _colorOn = new Color(1f, 1f, 1f, 1f);
    [SerializeField] private Color _colorOff = new Color(0.5f, 0.5f, 0.5f, 1f);

    public override void SetValue(SliderBase slider)
    {
        int rulerCount = _ruler.Length;
        if (rulerCount > 0)
        {
            float value = slider.Value;
            // Each image stands for an equal share of the slider's range.
            float rangePerRuler = (slider.maxValue - slider.minValue) / rulerCount;

            for (int i = 0; i < rulerCount; ++i)
            {
                if (_ruler[i])
                {
                    // Example: range 0..1 with 4 images gives steps of 0.25; value 0.5 lights
                    // images 0 and 1 and dims images 2 and 3.
                    _ruler[i].color = value < rangePerRuler * (i + 1) ? _colorOff : _colorOn;
                }
            }
        }
    }
}
