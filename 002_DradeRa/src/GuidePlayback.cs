using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Bridge between a UI component and GuideVisualizer. Call PlayGuide from
/// a button's OnClick event and wire the guideId string in the Inspector.
/// </summary>
public class GuidePlayback : MonoBehaviour
{
    [SerializeField]
    private VideoGuideSource _source;

    [SerializeField]
    private GuideVisualizer _visualizer;

    // Invoked whenever a guide fails to load or play, so the calling page can surface feedback to the user.
    [SerializeField]
    private UnityEvent _onPlaybackFailed;

    private void Awake()
    {
        if (_visualizer != null)
        {
            // Any VideoPlayer error, including ones during playback after loading, raises the
            // failure event.
            _visualizer.OnError += _ => _onPlaybackFailed?.Invoke();
        }
    }

    // Async void is intentional here: this is the Unity UI event handler entry point for a button.
    public async void PlayGuide(string guideId)
    {
        // _source and _visualizer must both be assigned in the Inspector.
        VideoPacket packet = await _source.GetPacket(guideId);

        if (packet == null)
        {
            Debug.LogWarning($">>> GuidePlayback: GetPacket returned null for guide \'{guideId}\'.");
            _onPlaybackFailed?.Invoke();
            return;
        }

        if (!await _visualizer.Show(packet))
        {
            _onPlaybackFailed?.Invoke();
        }
    }
}
