/*
 * Shows a slider's value as a whole number in a text field. When percentage mode is on, the value
 * is multiplied by 100, so 0.456 shows "46". OnEnable refreshes the text so it matches the value
 * the slider already holds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TMPSlider : MonoBehaviour
{
    [SerializeField] protected Slider _slider;
    [SerializeField] protected TMP_Text _text;
    [SerializeField] protected bool _textInPercentage;

    public void OnEnable()
    {
        SetTextValue(_slider.value);
    }

    public void OnSliderValueChanged(float value)
    {
        SetTextValue(value);
    }

    protected virtual void SetTextValue(float value)
    {
        float realValue = _textInPercentage ? value * 100 : value;
        _text.text = realValue.ToString("0");
    }
}
