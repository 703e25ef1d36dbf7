/*
 * Connects optional UI buttons and a seek slider to a GuideVisualizer, which does all playback
 * work.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Optional, self-contained transport-controls widget (play/pause, stop, seek bar).
/// </summary>
public class GuideControls : MonoBehaviour
{
    [SerializeField]
    private GuideVisualizer _visualizer;

    [SerializeField]
    private Button _pauseResumeButton;

    [SerializeField]
    private Button _stopButton;

    [SerializeField]
    private Slider _seekBar;

    private void Start()
    {
        // Each control is wired only if it is assigned. The stop button's listener reads
        // _visualizer here, so _visualizer must be set whenever _stopButton is.
        if (_pauseResumeButton != null)
        {
            _pauseResumeButton.onClick.AddListener(OnPauseResume);
        }

        if (_stopButton != null)
        {
            _stopButton.onClick.AddListener(_visualizer.Stop);
        }

        if (_seekBar != null)
        {
            _seekBar.onValueChanged.AddListener(OnSeek);
        }
    }

    private void OnPauseResume()
    {
        if (_visualizer.IsPlaying)
        {
            _visualizer.Pause();
        }
        else
        {
            _visualizer.Resume();
        }
    }

    private void OnSeek(float value)
    {
        // The slider value is treated as a fraction of the video length: 0.5 on a 120 s video
        // seeks to 60 s. When Duration is 0 every seek goes to 0, and GuideVisualizer ignores
        // seeks until it is prepared.
        _visualizer.Seek(value * (float)_visualizer.Duration);
    }
}
