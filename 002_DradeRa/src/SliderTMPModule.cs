/*
 * Writes a SliderBase value into a TextMeshPro text, either as minutes and seconds or through a
 * numeric format string, followed by a units suffix.
 */
using UnityEngine;
using TMPro;

public class SliderTMPModule : SliderModule
{
    [SerializeField] private TextMeshProUGUI _valueTMP;
    [Space]
    public string _valueFormat = "0";
    public string _units = "";

    public override void SetValue(SliderBase slider)
    {
        string value;
        
        // Treats the value as seconds, e.g. 125.7 shows "02:05".
        if (_valueFormat == "mm:ss")
        {
            int secondsValue = Mathf.FloorToInt(slider.Value);
            var minutes = secondsValue / 60;
            secondsValue -= minutes * 60;
            value = minutes.ToString("00") + ":" + secondsValue.ToString("00");
        }
        else
        {
            // Without a decimal point in the format the value is floored first, so 2.9 with "0"
            // shows "2" rather than a rounded "3".
            var valueToFormat = (_valueFormat.Contains('.') ? slider.Value : Mathf.Floor(slider.Value));
            value = valueToFormat.ToString(_valueFormat);
        }

        _valueTMP.text = value + _units;
    }
}
