/*
 * Two-way link between a Slider and an InputField: each side updates the other, and the text can
 * be shown as a whole percentage of the slider value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SliderWithInputText : MonoBehaviour
{
    public InputField inputField;
    public Slider slider;
    public float interval = 1;
    public bool textInPercentage;

    public void OnEnable()
    {
        // SetTextWithoutNotify keeps this write from calling back into OnInputFieldValueChanged;
        // percentages truncate, e.g. 0.456 shows "45".
        inputField.SetTextWithoutNotify(textInPercentage ? ((int)((float)slider.value * 100)).ToString() : slider.value.ToString());
    }
    
    public void OnSliderValueChanged(float newValue)
    {
        inputField.SetTextWithoutNotify(textInPercentage ? ((int)((float)newValue * 100)).ToString() : newValue.ToString());
    }
    
    public void OnInputFieldValueChanged(string newValue)
    {
        // Text that does not parse as a float is ignored, leaving the slider unchanged.
        if (!float.TryParse(newValue, out float parsedValue))
            return;
        // In percentage mode typed 45 becomes 0.45.
        float newNumber = textInPercentage ? parsedValue * 0.01f : parsedValue;
        slider.value = Mathf.Clamp(newNumber, slider.minValue, slider.maxValue);
        // If clamping changed the number, the field is rewritten with the clamped value without
        // raising its change event.
        if (slider.value != newNumber)
            inputField.SetTextWithoutNotify(textInPercentage ? ((int)(slider.value*100)).ToString() : slider.value.ToString());
    }
    
    public void OnIncreaseSliderValue()
    {
        // Slider clamps the result to its range, so repeated steps stop at the bounds.
        slider.value += interval;
    }
    
    public void OnDecreaseSliderValue()
    {
        slider.value -= interval;
    }
}
