/// <summary>
/// Works like TMPSlider but, outside percentage mode, multiplies the value by a configurable factor
/// before rounding. Percentage mode ignores the factor.
/// </summary>
public class TMPSliderWithMultiplier : TMPSlider
{
    [UnityEngine.SerializeField] private float _multiplyValueForText = 1;

    protected override void SetTextValue(float value)
    {
        float realValue = _textInPercentage ? value * 100 : value * _multiplyValueForText;
        _text.text = realValue.ToString("0");
    }
}
