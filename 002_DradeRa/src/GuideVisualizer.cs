/*
 * Plays a VideoPacket's URL through the VideoPlayer into a RenderTexture shown on a RawImage. Show
 * checks the packet, stops the player and sets its URL, then waits on PrepareAsync before playing.
 * The _isReady flag is set only by a completed prepare and cleared by Show and Stop. Resume, Seek
 * and StepFrame check that flag, so they do nothing before preparation or after Stop. Player
 * errors are logged and re-raised through OnError.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Reusable video playback widget: assign a VideoPacket (e.g. from a
/// VideoGuideSource) to play inside any assigned RawImage.
/// </summary>
[RequireComponent(typeof(VideoPlayer))]
public class GuideVisualizer : MonoBehaviour
{
    [SerializeField]
    private RawImage _screen;

    [SerializeField]
    private RenderTexture _renderTexture;

    public event Action OnStarted;
    public event Action<string> OnError;

    private VideoPlayer _player;
    private bool _isReady;

    private void Awake()
    {
        // Playback starts only through Show, and frames always render into _renderTexture.
        _player = GetComponent<VideoPlayer>();
        _player.playOnAwake = false;
        _player.renderMode = VideoRenderMode.RenderTexture;
        _player.targetTexture = _renderTexture;

        _player.started += _ => OnStarted?.Invoke();
        _player.errorReceived += HandleError;
    }

    private void OnDestroy()
    {
        _player.errorReceived -= HandleError;
    }

    public async Task<bool> Show(VideoPacket packet)
    {
        if (packet == null || string.IsNullOrEmpty(packet.url))
        {
            Debug.LogError(">>> GuideVisualizer: Show called with a null or empty packet.");
            return false;
        }

        if (packet.IsExpired())
        {
            Debug.LogWarning($">>> GuideVisualizer: Packet for guide \'{packet.guideId}\' has expired.");
            OnError?.Invoke("Video URL has expired.");
            return false;
        }

        // The flag is cleared and the player stopped before the URL changes, so controls cannot
        // act on the previous clip while the new one prepares.
        _isReady = false;
        _player.Stop();
        _player.url = packet.url;

        // If the prepare fails the screen texture is left unchanged and the caller gets false.
        bool prepared = await PrepareAsync();
        if (!prepared)
        {
            return false;
        }

        _screen.texture = _renderTexture;
        _player.Play();
        return true;
    }

    public void Pause()
    {
        if (_player.isPlaying)
        {
            _player.Pause();
        }
    }

    public void Resume()
    {
        if (!_player.isPlaying && _isReady)
        {
            _player.Play();
        }
    }

    public void Stop()
    {
        _player.Stop();
        _isReady = false;
    }

    public void Seek(float timeSeconds)
    {
        if (!_isReady)
        {
            return;
        }

        // Negative times are clamped to 0. Times beyond the end are passed to the player
        // unchanged.
        _player.time = Mathf.Max(0f, timeSeconds);
    }

    public void SetSpeed(float multiplier)
    {
        _player.playbackSpeed = Mathf.Max(0f, multiplier);
    }

    public void StepFrame()
    {
        if (_isReady)
        {
            _player.StepForward();
        }
    }

    public double CurrentTime => _player.time;

    /// <summary>
    /// Derived from the frame count: 3000 frames at 25 fps gives 120 s. It is 0 while the frame
    /// count is unknown.
    /// </summary>
    public double Duration => _player.frameCount > 0 ? _player.frameCount / _player.frameRate : 0.0;

    public bool IsPlaying => _player.isPlaying;

    public void SetVolume(float volume)
    {
        // Sets only audio track 0, and clamps the level to 0–1.
        _player.SetDirectAudioVolume(0, Mathf.Clamp01(volume));
    }

    /// <summary>
    /// Turns the VideoPlayer's prepare callbacks into a Task. The first of prepareCompleted or
    /// errorReceived settles it, and each handler unsubscribes itself. TrySetResult ignores a
    /// second call, so a late duplicate event is harmless. The persistent HandleError subscription
    /// also fires on a prepare error, so OnError is raised as well.
    /// </summary>
    private async Task<bool> PrepareAsync()
    {
        var tcs = new TaskCompletionSource<bool>();

        VideoPlayer.EventHandler handler = null;
        handler = _ =>
        {
            _player.prepareCompleted -= handler;
            _isReady = true;
            tcs.TrySetResult(true);
        };

        _player.prepareCompleted += handler;
        _player.Prepare();

        VideoPlayer.ErrorEventHandler errorHandler = null;
        errorHandler = (_, msg) =>
        {
            _player.errorReceived -= errorHandler;
            _player.prepareCompleted -= handler;
            Debug.LogError($">>> GuideVisualizer: Prepare failed — {msg}");
            tcs.TrySetResult(false);
        };
        _player.errorReceived += errorHandler;

        bool result = await tcs.Task;
        _player.errorReceived -= errorHandler;
        return result;
    }

    private void HandleError(VideoPlayer vp, string message)
    {
        Debug.LogError($">>> GuideVisualizer: VideoPlayer error — {message}");
        OnError?.Invoke(message);
    }
}
