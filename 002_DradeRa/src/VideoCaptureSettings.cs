/*
 * Holds the tunable capture settings that VideoCapture reads: frame rate, encoder preset and
 * quality, minimum frames, buffer count, stop delay, performance adaptation and output size.
 * Performance adaptation can lower targetFramerate while recording, and it changes this asset
 * directly.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "VideoCaptureSettings", menuName = "Video Capture/Settings", order = 1)]
public class VideoCaptureSettings : ScriptableObject
{
    /// <summary>
    /// The inspector range is 15 to 60, and performance adaptation never lowers the rate below 15.
    /// </summary>
    [Header("Video Settings")]
    [Range(15, 60)]
    [Tooltip("Target framerate for the recorded video")]
    public int targetFramerate = 30;

    [Tooltip("Quality preset for encoding (ultrafast = low quality, high speed)")]
    public EncoderPreset encoderPreset = EncoderPreset.Medium;

    /// <summary>
    /// Passed to the encoder unchanged as its quality value.
    /// </summary>
    [Range(0, 51)]
    [Tooltip("Quality factor: 18-23 recommended (lower = higher quality but larger file)")]
    public int crf = 23;

    [Tooltip("Start recording automatically when the scene starts")]
    public bool captureOnStart = true;

    [Header("Advanced Settings")]

    [Range(10, 100)]
    [Tooltip("Minimum frames to capture before allowing stop")]
    public int minimumFrames = 30;

    /// <summary>
    /// The buffer pool is created with twice this many frame buffers.
    /// </summary>
    [Tooltip("Number of frames to buffer before writing to disk")]
    [Range(1, 10)]
    public int frameBuffering = 3;

    /// <summary>
    /// The longest a deferred stop waits, in game-time seconds.
    /// </summary>
    [Tooltip("Delay before stopping to ensure minimum frames are captured")]
    [Range(0.1f, 5f)]
    public float stopDelaySeconds = 1f;

    [Header("Performance Settings")]
    [Tooltip("Enable automatic performance adaptation")]
    public bool enablePerformanceAdaptation = true;

    /// <summary>
    /// A warning is raised when measured fps drops below (1 − tolerance) of the target, for example
    /// under 85% for 0.15.
    /// </summary>
    [Range(0.05f, 0.3f)]
    [Tooltip("Tolerance for frame rate drops before adaptation (0.1 = 10%)")]
    public float performanceTolerance = 0.15f;

    /// <summary>
    /// The video is encoded at this size, and each pooled buffer holds width × height × 4 bytes.
    /// </summary>
    public int downSampleWidth = 1280;
    public int downSampleHeight = 720;

    /// <summary>
    /// Each name is lowercased and passed to the encoder as its preset.
    /// </summary>
    public enum EncoderPreset
    {
        Ultrafast,
        Superfast,
        Faster,
        Fast,
        Medium,
        Slow,
        Slower
    }
}
