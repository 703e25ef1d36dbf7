/*
 * Greys text colour and restores the colour cached in Awake; greying always starts from that
 * cache, so repeated calls do not compound.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class GreyScaleTMP : GreyScaleBase
{
    private Color _color;

    private void Awake()
    {
        _color = GetComponent<TextMeshProUGUI>().color;
    }

    public override void SetColorScale()
    {
        GetComponent<TextMeshProUGUI>().color = _color;
    }

    public override void SetGreyScale()
    {
        // Rec. 601 luma weights; pure red (1, 0, 0) becomes grey 0.299, alpha kept.
        float greyscaleValue = _color.r * 0.299f + _color.g * 0.587f + _color.b * 0.114f;

        GetComponent<TextMeshProUGUI>().color = new Color(greyscaleValue, greyscaleValue, greyscaleValue, _color.a);
    }
}
