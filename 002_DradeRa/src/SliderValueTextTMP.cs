/*
 * Keeps a TMP text in step with a UnityEngine.UI Slider by listening to its onValueChanged and
 * formatting each new value. The slider comes from the inspector or from SetSliderToListen, which
 * moves the single listener from the old slider to the new one. The text changes only when the
 * slider raises its event, not when it is attached. Formatting follows the same mm:ss and floor
 * rules as SliderTMPModule.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TMP_Text))]
/// <summary>
/// Component that displays the Slider value in sync
/// </summary>
public class SliderValueTextTMP : MonoBehaviour
{
    [SerializeField] private Slider _sliderToListen;
    [SerializeField] private string _valueFormat = "0";
    [SerializeField] private string _units = "";

    private TMP_Text _text;

    private void Awake()
    {
        _text = GetComponent<TMP_Text>();

        // Without a slider the component removes itself, and Awake stops before adding any
        // listener.
        if (_sliderToListen == null)
        {
            Debug.LogError(">>>Slider not set. Removing Component!");
            Destroy(this);
            return;
        }
        
        _sliderToListen.onValueChanged.AddListener(SetValue);
    }

    /// <summary>
    /// Detaches from the current slider before attaching, so only one slider drives the text.
    /// </summary>
    public void SetSliderToListen(Slider newSlider)
    {
        if (_sliderToListen)
        {
            _sliderToListen.onValueChanged.RemoveListener(SetValue);
        }

        // A null argument only detaches: the field still refers to the previous slider, which no
        // longer updates the text.
        if (newSlider == null)
        {
            return;
        }
        
        _sliderToListen = newSlider;
        _sliderToListen.onValueChanged.AddListener(SetValue);
    }

    void SetValue(float sliderValue)
    {
        string textToDisplay;
        
        // The value is read as seconds, e.g. 59.9 shows "00:59".
        if (_valueFormat == "mm:ss")
        {
            var seconds = Mathf.FloorToInt(sliderValue);
            var minutes = seconds / 60;
            seconds -= minutes * 60;
            
            textToDisplay = $"{minutes:00}:{seconds:00}";
        }
        else
        {
            // Formats without a decimal point get a floored value, e.g. 7.8 with "0" shows "7".
            var valueToFormat = (_valueFormat.Contains('.') ? sliderValue : Mathf.Floor(sliderValue));
            textToDisplay = valueToFormat.ToString(_valueFormat);
        }
            
        _text.text = textToDisplay + _units;
    }
}
