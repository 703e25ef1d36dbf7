using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Wires <see cref="GuideVisualizer"/> to overlay <see cref="Button"/>s, seek
/// and volume <see cref="Slider"/>s, and a time <see cref="TMP_Text"/>.
///
/// All UI element references are Inspector slots, so you can reposition controls
/// freely without touching this script - no hard-coded UI assumptions.
///
/// Setup:
///   1. Add this script to a HUD GameObject that overlays the video container.
///   2. Assign each reference slot in the Inspector.
///   3. Set the Slider min=0, max=1 for seekBar and volumeSlider
///      (the seek value is scaled by the visualizer's duration here).
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class VideoPlayerHUD : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    // -- Inspector slots -----------------------------------------------------------

    [Header("Visualizer")]
    [SerializeField] private GuideVisualizer _visualizer;

    [Header("Controls")]
    [SerializeField] private Button _playPauseButton;
    [SerializeField] private Button _screenButton;
    [SerializeField] private Slider _seekBar;
    [SerializeField] private Slider _volumeSlider;
    [SerializeField] private TMP_Text _timeText;

    [Header("Play / Pause Icons")]
    [SerializeField] private GameObject _playIcon;
    [SerializeField] private GameObject _pauseIcon;

    // -- Auto-hide -----------------------------------------------------------------

    [Header("Auto-hide")]
    [SerializeField] private float _hideDelay = 3f;
    [SerializeField] private float _fadeSpeed = 4f;

    // -- State ---------------------------------------------------------------------

    private CanvasGroup _canvasGroup;
    private float _hideTimer;
    private bool _userIsScrubbing;
    /// <summary>
    /// Normalised 0..1 seek position held after release; negative means none pending.
    /// </summary>
    private float _seekTarget = -1f;    // -1 = no seek pending

    // Smoothed display time — advances every frame so the bar moves continuously
    // and never shows a "gap" while waiting for the next coarse host packet.
    private double _displayTime;
    /// <summary>
    /// Drift larger than this snaps the free-running display time back to the visualizer's reported
    /// time.
    /// </summary>
    private const float SYNC_THRESHOLD = 0.15f;   // seconds — resync if drift exceeds this

    // -- Unity lifecycle -----------------------------------------------------------

    void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();

        _playPauseButton.onClick.AddListener(OnPlayPause);

        if (_screenButton != null)
            _screenButton.onClick.AddListener(OnPlayPause);

        // Set before the listener is attached, so this initial value does not push a volume change
        // to the visualizer.
        _volumeSlider.value = 1f;
        _volumeSlider.onValueChanged.AddListener(v => { WakeControls(); _visualizer.SetVolume(v); });

        // Seek bar uses PointerDown / PointerUp so we can pause the
        // time-update while the user is dragging, and fire one Seek on release.
        SetupSeekBarEvents();

        WakeControls();
    }

    private void SetupSeekBarEvents()
    {
        // EventTriggers let us hook into seekBar's underlying PointerDown /
        // PointerUp without fighting Unity's Slider internals.
        EventTrigger trigger = _seekBar.gameObject.AddComponent<EventTrigger>();

        var pointerDown = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
        pointerDown.callback.AddListener(_ => { WakeControls(); _userIsScrubbing = true; });
        trigger.triggers.Add(pointerDown);

        var pointerUp = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
        pointerUp.callback.AddListener(_ =>
        {
            // Stored before Seek so SyncSeekBar holds the released position instead of jumping
            // back to the old time.
            _seekTarget = _seekBar.value;           // hold displayed value until seek lands
            _userIsScrubbing = false;
            // The slider is normalised, so it is scaled to seconds here; with zero duration this
            // seeks to 0.
            _visualizer.Seek(_seekBar.value * (float)_visualizer.Duration);
            WakeControls();
        });
        trigger.triggers.Add(pointerUp);
    }

    void Update()
    {
        // Display time must advance before the seek bar and time text read it in the same frame.
        AdvanceDisplayTime();
        SyncSeekBar();
        SyncTimeText();
        SyncPlayPauseIcons();
        HandleAutoHide();
    }

    /// <summary>
    /// Advances <see cref="_displayTime"/> every frame using the Unity clock so
    /// the seek bar moves smoothly. When the visualizer is playing the display
    /// free-runs; the visualizer's authoritative position is re-applied whenever
    /// it drifts beyond SYNC_THRESHOLD.
    /// </summary>
    private void AdvanceDisplayTime()
    {
        // While paused the display follows the visualizer exactly, so a seek while paused shows
        // immediately.
        if (!_visualizer.IsPlaying)
        {
            _displayTime = _visualizer.CurrentTime;
            return;
        }

        _displayTime += Time.deltaTime;

        if (System.Math.Abs(_displayTime - _visualizer.CurrentTime) > SYNC_THRESHOLD)
            _displayTime = _visualizer.CurrentTime;
    }

    // -- UI sync -------------------------------------------------------------------

    private void SyncSeekBar()
    {
        // Returns during a drag so the user's thumb is not overwritten, and on zero duration to
        // avoid dividing by zero.
        if (_userIsScrubbing || _visualizer.Duration <= 0) return;

        // Hold the locally-set value until the visualizer confirms the seek
        // by returning to within 2% of the requested position — prevents the bar snapping 
        // back to the pre-seek position for the few frames it takes the visualizer to settle.
        if (_seekTarget >= 0f)
        {
            // Example: target 0.50 clears once the visualizer reports 49%..51% of duration; until
            // then the bar stays pinned.
            if (Mathf.Abs((float)(_visualizer.CurrentTime / _visualizer.Duration) - _seekTarget) < 0.02f)
                _seekTarget = -1f;
            else
            {
                _seekBar.SetValueWithoutNotify(_seekTarget);
                return;
            }
        }

        // SetValueWithoutNotify keeps programmatic updates from firing onValueChanged.
        _seekBar.SetValueWithoutNotify((float)(_displayTime / (double)_visualizer.Duration));
    }

    private void SyncTimeText()
    {
        if (_timeText == null) return;

        _timeText.text = $"{FormatTime(_displayTime)} / {FormatTime(_visualizer.Duration)}";
    }

    private void SyncPlayPauseIcons()
    {
        if (_playIcon != null) _playIcon.SetActive(!_visualizer.IsPlaying);
        if (_pauseIcon != null) _pauseIcon.SetActive(_visualizer.IsPlaying);
    }

    // -- Button callbacks ----------------------------------------------------------

    private void OnPlayPause()
    {
        WakeControls();
        if (_visualizer.IsPlaying) _visualizer.Pause();
        else _visualizer.Resume();
    }

    // -- Auto-hide -----------------------------------------------------------------

    public void WakeControls()
    {
        _hideTimer = _hideDelay;
        _canvasGroup.alpha = 1f;
        _canvasGroup.interactable = true;
        _canvasGroup.blocksRaycasts = true;
    }

    // Set when the cursor is over any of the HUD controls — nav bar, seek bar, etc.
    public void OnPointerEnter(PointerEventData eventData)
    {
        WakeControls();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Zeroing the timer starts the fade on the next frame instead of waiting out the delay.
        _hideTimer = 0f;    // cursor left - start fading
    }

    private void HandleAutoHide()
    {
        _hideTimer -= Time.deltaTime;
        // The timer keeps counting negative while hidden; any wake resets it to the full delay.
        if (_hideTimer > 0) return;

        _canvasGroup.alpha = Mathf.MoveTowards(_canvasGroup.alpha, 0f, _fadeSpeed * Time.deltaTime);
        // blocksRaycasts stays true after fading, so pointer enter on the hidden HUD can still
        // wake it.
        _canvasGroup.interactable = _canvasGroup.alpha > 0.01f;
    }

    // -- Helpers -------------------------------------------------------------------

    private static string FormatTime(double seconds)
    {
        // Minutes are not wrapped into hours: 3725 seconds shows as 62:05.
        int m = (int)seconds / 60;
        int s = (int)seconds % 60;
        return $"{m}:{s:00}";
    }
}
