/*
 * Records the game screen to an MP4 file by copying each rendered frame to a render texture,
 * downsampling it, reading it back from the GPU and handing the bytes to an FFmpegEncoder. A
 * timing coroutine compares the frames captured so far with a stopwatch to decide when to take the
 * next frame, and only one GPU readback is in flight at a time. Byte buffers are reused through a
 * pool and go back to it when the encoder is done with them. Stopping can be delayed until a
 * minimum frame count is reached, and FinishCapture disposes the encoder, frees GPU resources and
 * raises OnCaptureFinished with the file path.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Collections.Concurrent;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.Rendering;


public class VideoCapture : MonoBehaviour
{
    [Header("Settings Asset")]
    [SerializeField]
    [Tooltip("Reference to the ScriptableObject controlling all capture settings")]
    private VideoCaptureSettings settings;


    // Events with proper references
    public Delegates.VoidTDelegate<string> OnCaptureFinished;

    // Optimized capture state
    private bool _isCapturing;
    /// <summary>
    /// Seconds per captured frame, for example 1/30 at 30 fps; it is updated whenever the rate is
    /// adapted.
    /// </summary>
    private float _captureDeltaTime;
    private float _currentVideoTime; // Precise video timestamp
    private float _actualFrameRate;
    /// <summary>
    /// Real elapsed time since capture began, independent of Time.timeScale, and the clock that
    /// decides which frame is due.
    /// </summary>
    private Stopwatch _captureStopwatch;
    private int _frameCount;
    private int _droppedFrames;
    private int _lastFrameCount;
    private float _lastPerformanceCheck;

    // Memory-optimized frame handling
    private int _captureWidth, _captureHeight;
    private RenderTexture _screenRT;
    private RenderTexture _captureRT;
    /// <summary>
    /// Buffers are taken here when a frame is captured and put back from the readback and encoder
    /// callbacks.
    /// </summary>
    private ConcurrentQueue<byte[]> _framePool = new ConcurrentQueue<byte[]>();
    private int _frameBufferSize;

    // Coroutine management
    private Coroutine _captureRoutine;
    private Coroutine _stopDelayRoutine;
    /// <summary>
    /// Set while a readback is pending so no second frame is requested until its callback clears
    /// it.
    /// </summary>
    private bool _frameScheduled;

    // Performance warnings
    private bool _frameDropWarningShown;
    private bool _performanceWarningShown;

    // Encoder instance
    private FFmpegEncoder _encoder;
    private string _outputFilePath;

    // Property accessors
    public bool IsCapturing => _isCapturing;
    public float CurrentVideoTime => _currentVideoTime;
    private static string FFmpegPath =>
        System.IO.Path.Combine(Application.streamingAssetsPath, "FFmpeg", "ffmpeg.exe");

    private void Awake()
    {
        // Disabling here also stops Start from running, so Start can read settings without a null
        // check.
        if (settings == null)
        {
            Debug.LogError("[VideoCapture] Settings asset not assigned!", this);
            enabled = false;
        }
    }

    private void Start()
    {
        CheckForFFmpeg();
        if (!settings.captureOnStart) return;

        StartCapture();
        // The end-of-training handler is only subscribed when capture starts automatically, while
        // OnDisable removes it in every case, which is harmless when it was never added.
        TrainingParent.OnTrainingEnd += OnEnd;
    }
    private void OnEnd()
    {
        StartCoroutine(StopCapturingAfter(0.5f));
    }
    private void OnDisable()
    {
        if (_isCapturing) FinishCapture();
        TrainingParent.OnTrainingEnd -= OnEnd;
    }

    private void OnApplicationQuit()
    {
        if (_isCapturing) FinishCapture();
    }

    public void StartCapture()
    {
        if (_isCapturing)
        {
            Debug.LogWarning("Video capture already in progress");
            return;
        }

        if (!File.Exists(FFmpegPath))
        {
            Debug.LogError($"FFmpeg not found at {FFmpegPath}!");
            return;
        }

        InitializeCapture();
        StartCaptureProcess();
    }

    public void StopCapture()
    {
        if (!_isCapturing)
        {
            Debug.LogWarning("No capture in progress");
            return;
        }

        // Recording can stop before the replay actually ends
        if (_frameCount < settings.minimumFrames && _stopDelayRoutine == null)
        {
            // A second StopCapture while the delay routine is still running skips this branch and
            // finishes at once.
            _stopDelayRoutine = StartCoroutine(DelayedStopRoutine());
            return;
        }
        FinishCapture();
    }

    private void CheckForFFmpeg()
    {
        if (File.Exists(FFmpegPath)) return;

        string dir = Path.GetDirectoryName(FFmpegPath);
        Debug.LogError($"FFmpeg not found. Please place ffmpeg.exe in {dir}");
        Directory.CreateDirectory(dir);
    }

    private void InitializeCapture()
    {
        // Capture at native resolution.
        int width = Screen.width & ~1;
        int height = Screen.height & ~1;

        _screenRT = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
        _screenRT.Create();

        // Downsample to custom resolution for capture
        _captureWidth = settings.downSampleWidth;
        _captureHeight = settings.downSampleHeight;
        _captureRT = new RenderTexture(_captureWidth, _captureHeight, 0, RenderTextureFormat.ARGB32);
        _captureRT.Create();

        // Configure timing parameters
        _captureDeltaTime = 1f / settings.targetFramerate;
        _captureStopwatch = Stopwatch.StartNew();
        _currentVideoTime = 0;
        _frameCount = 0;
        _droppedFrames = 0;
        _actualFrameRate = 0f;
        _frameScheduled = false;
        _frameDropWarningShown = false;
        _performanceWarningShown = false;
        _lastPerformanceCheck = 0;
        _lastFrameCount = 0;

        // Allocate frame buffers
        _frameBufferSize = _captureWidth * _captureHeight * 4; // 4 bytes/pixel
        // The pool starts with twice frameBuffering buffers, for example 6 buffers of 1280 × 720 ×
        // 4 = 3,686,400 bytes each.
        for (int i = 0; i < settings.frameBuffering * 2; i++)
            _framePool.Enqueue(new byte[_frameBufferSize]);

        string outputDir = Path.Combine(Application.persistentDataPath, "Replays");
        Directory.CreateDirectory(outputDir);
        // Every capture writes to the same path under the persistent data folder.
        _outputFilePath = Path.Combine(outputDir, $"capture.mp4");


        _encoder = new FFmpegEncoder(
            _captureWidth,
            _captureHeight,
            settings.targetFramerate,
            _outputFilePath,
            FFmpegPath,
            settings.encoderPreset.ToString().ToLower(),
            settings.crf,
                      true,  // crossplatform
                      true,  // use-h264
            false   // debug
        );

        Debug.Log($"Video capture initialized: {_captureWidth}x{_captureHeight} @ {settings.targetFramerate}fps");
    }

    private void StartCaptureProcess()
    {
        // On encoder failure the render textures are released and _isCapturing stays false, so no
        // capture loop starts.
        if (_encoder.InitializationFailed)
        {
            CleanupResources();
            return;
        }

        _isCapturing = true;
        _captureRoutine = StartCoroutine(TimingBasedCaptureRoutine());
    }

    /// <summary>
    /// Each pass computes the frame due by now as floor(elapsed × fps). For example, 2.05 s at 30
    /// fps gives frame 61. When behind and no readback is pending, it waits for end of frame and
    /// captures. When ahead, it sleeps for the time until the next frame, capped at half a frame:
    /// with 62 frames done, (63/30) − 2.05 ≈ 0.05 s, capped to about 0.017 s. Because _frameCount
    /// only grows in the readback callback, a pending readback falls through to a one-frame yield.
    /// </summary>
    private IEnumerator TimingBasedCaptureRoutine()
    {
        WaitForEndOfFrame waitEnd = new();

        while (_isCapturing)
        {
            float videoTime = (float)_captureStopwatch.Elapsed.TotalSeconds;
            int expectedFrame = Mathf.FloorToInt(videoTime * settings.targetFramerate);

            // FRAME CONTROL LOGIC
            if (_frameCount <= expectedFrame && !_frameScheduled)
            {
                // Capture new frame at end of rendering
                yield return waitEnd;
                CaptureFrame();
            }
            // Handle frame pacing when ahead of schedule
            else if (_frameCount > expectedFrame)
            {
                // Calculate time until next frame is needed
                float timeUntilNextFrame = ((_frameCount + 1) * _captureDeltaTime) - videoTime;
                if (timeUntilNextFrame > 0.001f)
                {
                    // Wait using realtime seconds for precision
                    yield return new WaitForSecondsRealtime(Mathf.Min(timeUntilNextFrame, _captureDeltaTime * 0.5f));
                }
                else yield return null;
            }
            else yield return null;

            // Performance monitoring
            if (settings.enablePerformanceAdaptation &&
                videoTime - _lastPerformanceCheck > 2f)
            {
                CheckAndAdaptPerformance();
            }
        }
    }

    private void CaptureFrame()
    {
        // CRITICAL CHECKS
        if (!_isCapturing || _frameScheduled) return;
        if (_screenRT == null || _captureRT == null || _encoder == null)
        {
            _isCapturing = false;
            return;
        }

        // The flag and request time are set before the readback, so the frame is stamped with when
        // it was requested, not when its data arrived.
        _frameScheduled = true;
        float requestTime = (float)_captureStopwatch.Elapsed.TotalSeconds;

        // Optimized rendering pipeline
        Graphics.Blit(null, _screenRT);          // Capture screen
        Graphics.Blit(_screenRT, _captureRT);    // Downsample

        // Get frame buffer from pool
        if (!_framePool.TryDequeue(out byte[] frameBuffer))
        {
            frameBuffer = new byte[_frameBufferSize];
        }

        // Start GPU readback
        AsyncGPUReadback.Request(_captureRT, 0, TextureFormat.RGBA32, (AsyncGPUReadbackRequest req) =>
        {
            // On failure, or after the encoder has been disposed, the buffer returns to the pool
            // and the frame is not counted, so the loop asks for it again.
            if (req.hasError || _encoder == null)
            {
                _framePool.Enqueue(frameBuffer);
                _frameScheduled = false;
                return;
            }

            // Copy data to our buffer
            req.GetData<byte>().CopyTo(frameBuffer);
            _frameScheduled = false;


            // Enqueue for encoding
            _encoder.EnqueueFrame(frameBuffer, requestTime, () => {
                _framePool.Enqueue(frameBuffer);
            });

            _frameCount++;
            _currentVideoTime = requestTime;

            // Update real-time FPS metrics
            UpdateFrameRateMetrics();
        });
    }

    private void UpdateFrameRateMetrics()
    {
        // Calculate actual frame rate
        if (_currentVideoTime > 0.1f)
        {
            // This is the average over the whole capture, for example 60 frames by 2.0 s gives 30
            // fps. Skipping the first 0.1 s avoids dividing by a near-zero time.
            _actualFrameRate = _frameCount / _currentVideoTime;
        }
    }

    /// <summary>
    /// Measures fps over the period since the last check. Below (1 − tolerance) of the target it
    /// warns once. Below 70% it lowers the rate by 5, never under 15. For example, 40 frames in 2 s
    /// at a target of 30 gives 20 fps, a ratio of 0.67, and the target drops to 25. The new rate is
    /// written into the shared settings asset.
    /// </summary>
    private void CheckAndAdaptPerformance()
    {
        float currentRealTime = (float)_captureStopwatch.Elapsed.TotalSeconds;
        float elapsedSinceCheck = currentRealTime - _lastPerformanceCheck;
        _lastPerformanceCheck = currentRealTime;

        int framesThisPeriod = _frameCount - _lastFrameCount;
        if (elapsedSinceCheck > 0)
        {
            float currentFPS = framesThisPeriod / elapsedSinceCheck;
            float performanceRatio = currentFPS / settings.targetFramerate;

            // Performance warning
            if (performanceRatio < (1f - settings.performanceTolerance))
            {
                if (!_performanceWarningShown)
                {
                    Debug.LogWarning($"Performance below target: {currentFPS:F1}fps vs {settings.targetFramerate}");
                    _performanceWarningShown = true;
                }

                // Framerate reduction (with fail-safe)
                if (performanceRatio < 0.7f && settings.targetFramerate > 15)
                {
                    int newRate = Mathf.Max(15, settings.targetFramerate - 5);
                    Debug.LogWarning($"Adapting framerate: {settings.targetFramerate} → {newRate}");

                    settings.targetFramerate = newRate;
                    _captureDeltaTime = 1f / settings.targetFramerate;
                }
            }

            // Track dropped frames
            int expectedFrame = Mathf.FloorToInt(currentRealTime * settings.targetFramerate);
            _droppedFrames = expectedFrame - _frameCount;

            if (_droppedFrames > 10 && !_frameDropWarningShown)
            {
                Debug.LogWarning($"Dropped {_droppedFrames} frames so far");
                _frameDropWarningShown = true;
            }
        }
        _lastFrameCount = _frameCount;
    }

    private IEnumerator DelayedStopRoutine()
    {
        // Time.time is scaled game time, so stopDelaySeconds is measured in game seconds, unlike
        // the stopwatch.
        float start = Time.time;

        // Wait until minimum frames are captured or timeout
        while (_isCapturing &&
              _frameCount < settings.minimumFrames &&
              Time.time - start < settings.stopDelaySeconds)
        {
            yield return null;
        }

        // The handle is cleared first so FinishCapture does not stop this running coroutine.
        _stopDelayRoutine = null;
        FinishCapture();
    }

    /// <summary>
    /// The flag is cleared first so the loop and any new CaptureFrame call stop. After the encoder
    /// is nulled, late readback callbacks only return their buffers. Dispose errors are swallowed
    /// so that cleanup and the finished event still run.
    /// </summary>
    private void FinishCapture()
    {
        _isCapturing = false;

        // Stop coroutines
        if (_captureRoutine != null)
        {
            StopCoroutine(_captureRoutine);
            _captureRoutine = null;
        }

        if (_stopDelayRoutine != null)
        {
            StopCoroutine(_stopDelayRoutine);
            _stopDelayRoutine = null;
        }

        // Log performance stats
        LogCaptureStatistics();

        // Dispose encoder
        try
        {
            _encoder?.Dispose();
            _encoder = null;
        }
        catch { }

        // Free GPU resources
        CleanupResources();

        OnCaptureFinished?.Invoke(_outputFilePath);
    }

    private void LogCaptureStatistics()
    {
        Debug.Log("Video Capture Stats:");
        Debug.Log($" Duration: {_currentVideoTime:F2}s");
        Debug.Log($" Frames: {_frameCount}");
        Debug.Log($" Target FPS: {settings.targetFramerate}");
        Debug.Log($" Avg FPS: {_actualFrameRate:F1}");
        Debug.Log($" Dropped: {_droppedFrames}");
        Debug.Log($" File: {_outputFilePath}");
    }

    private void CleanupResources()
    {
        // Clear memory pools
        _framePool = new ConcurrentQueue<byte[]>();

        // Release GPU resources
        if (_screenRT != null)
        {
            _screenRT.Release();
            DestroyImmediate(_screenRT);
            _screenRT = null;
        }

        if (_captureRT != null)
        {
            _captureRT.Release();
            DestroyImmediate(_captureRT);
            _captureRT = null;
        }

        _captureStopwatch?.Stop();
        _captureStopwatch = null;

        // Final garbage collection
        GC.Collect();
    }
    private IEnumerator StopCapturingAfter(float seconds)
    {
        if (!_isCapturing) yield break;

        yield return new WaitForSeconds(seconds);
        // Capture state is checked again after the wait because it may have been stopped
        // meanwhile.
        if (_isCapturing) StopCapture();
    }
}
