/*
 * Keeps the saved record preference, the slider and settings.captureOnStart in step: Awake loads
 * the preference into both without raising the slider's change event, and ToggleShouldRecord flips
 * and stores all three.
 */
using UnityEngine;

public class ShouldRecordSlider : MonoBehaviour
{
    [SerializeField]
    private VideoCaptureSettings settings;
    [SerializeField]
    private SliderToggle slider;

	private bool _shouldRecord;

    private void Awake()
    {
        if (settings == null)
        {
            return;
        }
        _shouldRecord = PlayerPrefsX.GetBool("record", false);
        slider.SetIsOnWithoutNotify(_shouldRecord);
        settings.captureOnStart = _shouldRecord;
    }

    public void ToggleShouldRecord()
    {
        _shouldRecord = !_shouldRecord;
        PlayerPrefsX.SetBool("record", _shouldRecord);
        settings.captureOnStart = _shouldRecord;
    }
}
