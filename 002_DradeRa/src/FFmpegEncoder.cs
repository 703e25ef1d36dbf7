using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Pipes raw RGBA frames into an external ffmpeg process on a worker thread, trying encoder
/// candidates in order until one is confirmed or all fail.
/// </summary>
public class FFmpegEncoder : IDisposable
{
    // ---- state ----
    Process _process;
    BinaryWriter _stdin;
    Thread _worker;

    readonly int _width;
    readonly int _height;
    readonly int _framerate;
    readonly int _crf;
    readonly string _outputPath;
    readonly string _ffmpegPath;
    readonly string _preset;
    readonly bool _vfr;
    readonly bool _correctRateOption;

    // fallback logic
    enum Enc { Nvenc, Amf, Qsv, X264 }
    Enc[] _graphicsOrder;
    /// <summary>
    /// Index of the next candidate to try, not of the running one; it is incremented as each start
    /// begins.
    /// </summary>
    int _attempt;              // 0 … N-1
    /// <summary>
    /// Set when every candidate is exhausted or a frame write fails. Also briefly set during
    /// CleanupAndRetry as a re-entrancy guard.
    /// </summary>
    volatile bool _faulted;
    public bool InitializationFailed => _faulted;
    /// <summary>
    /// Set once stderr shows a line meaning the encoder actually started; the watchdog uses it to
    /// decide whether to move on.
    /// </summary>
    volatile bool _encoderConfirmed;


    readonly ConcurrentQueue<QueuedFrame> _queue = new();
    readonly CancellationTokenSource _cts = new();
    readonly StringBuilder _stderrBuf = new StringBuilder(1024);
    volatile bool _running = true;
    readonly bool _forceCpuEncoder;

    int _encodedFrames;

    // ---- ctor ----
    public FFmpegEncoder(
        int width,
        int height,
        int framerate,
        string outputPath,
        string ffmpegPath,
        string preset,
        int crf,
        bool vfr = true,
        bool correctRateOption = true,
        bool forceCpuEncoder = false)
    {
        _width = width;
        _height = height;
        _framerate = framerate;
        _outputPath = outputPath;
        _ffmpegPath = ffmpegPath;
        _preset = preset;
        _crf = crf;
        _vfr = vfr;
        _correctRateOption = correctRateOption;
        _forceCpuEncoder = forceCpuEncoder;
        _graphicsOrder = BuildEncoderOrder();
        TryStartNext();          // first candidate
    }

    // ---------- public API ----------
    public void EnqueueFrame(byte[] rgba, float timestamp, Action done)
    {
        // Frames are dropped after a failure or shutdown, but the callback still runs so callers
        // can release buffers.
        if (_faulted || !_running) { done?.Invoke(); return; }
        _queue.Enqueue(new QueuedFrame(rgba, done));
    }

    public void Dispose()
    {
        // Cancelling first lets the worker write the queued frames and exit its loop; the join is
        // bounded so a stuck pipe write cannot hang disposal forever.
        _running = false;
        _cts.Cancel();
        _worker?.Join(3000);
        while (_queue.TryDequeue(out var left)) left.Done?.Invoke();
        ShutdownProcess();
        _stdin?.Dispose();
        _process?.Dispose();
        _cts.Dispose();
    }

    readonly struct QueuedFrame
    {
        public readonly byte[] Data;
        public readonly Action Done;
        public QueuedFrame(byte[] d, Action cb) { Data = d; Done = cb; }
    }

    // ---------- candidate generation ----------
    Enc[] BuildEncoderOrder()
    {
        // If CPU encoder is forced, only use x264
        if (_forceCpuEncoder)
        {
            Debug.Log("[Recorder] Using forced CPU encoder (libx264)");
            return new[] { Enc.X264 };
        }

        // Get GPU info
        string gpuVendor = SystemInfo.graphicsDeviceVendor.ToLower();
        string gpuName = SystemInfo.graphicsDeviceName.ToLower();

        // Detect NVIDIA GPU (RTX series)
        if (gpuName.Contains("nvidia") || gpuName.Contains("geforce") ||
            gpuName.Contains("rtx") || gpuName.Contains("gtx") ||
            gpuName.Contains("quadro"))
        {
            Debug.Log("[Recorder] NVIDIA GPU detected - prioritizing NVENC");
            return new[] { Enc.Nvenc, Enc.Amf, Enc.Qsv, Enc.X264 };
        }

        // Detect AMD GPU
        if (gpuName.Contains("radeon") || gpuName.Contains("rx ") ||
            gpuName.Contains("vega") || gpuName.Contains("fury") ||
            gpuVendor.Contains("amd") || gpuVendor.Contains("ati"))
        {
            Debug.Log("[Recorder] AMD GPU detected - prioritizing AMF");
            return new[] { Enc.Amf, Enc.Nvenc, Enc.Qsv, Enc.X264 };
        }

        // Detect Intel GPU
        if (gpuName.Contains("intel") || gpuName.Contains("iris") ||
            gpuName.Contains("uhd") || gpuVendor.Contains("intel"))
        {
            Debug.Log("[Recorder] Intel GPU detected - prioritizing QSV");
            return new[] { Enc.Qsv, Enc.Nvenc, Enc.Amf, Enc.X264 };
        }

        // Unknown GPU - try all encoders in default order
        Debug.LogWarning($"[Recorder] Unknown GPU ({SystemInfo.graphicsDeviceName}) - trying all encoders");
        return new[] { Enc.Nvenc, Enc.Amf, Enc.Qsv, Enc.X264 };
    }

    // ---------- attempt loop ----------
    void TryStartNext()
    {
        if (_attempt >= _graphicsOrder.Length)
        {
            Debug.LogError("[Recorder] All encoder attempts failed");
            _faulted = true;
            return;
        }

        // Post-increment makes a later retry move to the following candidate even if this launch
        // throws.
        var enc = _graphicsOrder[_attempt++];
        StartFFmpegWith(enc);

        // watchdog: if it exits inside 2 s → try next
        var watchdog = new Thread(() =>
        {
            Thread.Sleep(2000);
            lock (_fallbackLock)  // Use the dedicated lock object
            {
                if (_faulted || !_running)
                    return;

                if (_process == null || _process.HasExited)
                {
                    Debug.LogWarning($"[Recorder] Encoder {enc} failed (process exit) - trying next");
                    CleanupAndRetry();
                    return;
                }

                // If process is still running but no confirmation yet, move on
                if (!_encoderConfirmed)
                {
                    Debug.LogWarning($"[Recorder] Encoder {enc} failed (no confirmation) - trying next");
                    CleanupAndRetry();
                }
            }
        })
        { IsBackground = true };
        watchdog.Start();
    }

    // ---- dedicated cleanup-and-retry that can be called from any thread ----
    void CleanupAndRetry()
    {
        // atomically claim the fault flag – prevent re-entrancy
        lock (_fallbackLock)
        {
            if (_faulted || !_running) return;       // someone already did it, or disposed
            _faulted = true;
        }

        // kill any lingering process + pipe
        ShutdownProcess();
        var oldWorker = _worker;
        _worker = null;
        oldWorker?.Join(3000);
        _stdin?.Dispose();
        _process?.Dispose();

        // re-initialise for next candidate
        _stdin = null;
        _process = null;
        _encoderConfirmed = false;

        // clear the guard and go to next candidate
        lock (_fallbackLock)
        {
            // Cleared so TryStartNext can start again; it is set for good only when candidates run
            // out.
            _faulted = false;           // allow the next TryStartNext to spawn
        }
        TryStartNext();
    }

    // ---------- ffmpeg launch w/ encoder selection ----------
    void StartFFmpegWith(Enc enc)
    {
        string codec;
        string qualityFlags;
        switch (enc)
        {
            case Enc.Nvenc:
                codec = "h264_nvenc";
                qualityFlags = $"-rc constqp -qp {_crf} ";
                break;
            case Enc.Amf:
                codec = "h264_amf";
                qualityFlags = $"-quality balanced -qp {_crf} ";
                break;
            case Enc.Qsv:
                codec = "h264_qsv";
                // QSV global_quality is offset from the CRF and clamped to the H.264 quality range
                // 0..51.
                int qsvQuality = Mathf.Clamp(_crf + 3, 0, 51);
                qualityFlags = $"-global_quality {qsvQuality} ";
                break;
            default:
                codec = "libx264";
                int cores = Environment.ProcessorCount;
                // One core is left free so the game thread is less likely to be starved while
                // encoding.
                int threads = Mathf.Max(1, cores - 1);
                // Ultra-fast preset combined with high CRF for maximum CPU throughput
                qualityFlags = $"-preset superfast -tune zerolatency -crf 35 -threads {threads} " +
                               // Disable lookahead and keep frame timing tight for real-time streams
                               "-x264-params sliced-threads=1:sync-lookahead=0:rc-lookahead=0:ref=1:bframes=0:me=dia:subq=1:trellis=0:fast-pskip=1:aq-mode=0 ";
                break;
        }

        // ===================================================================
        // FFmpeg Command Construction
        // We cleanly toggle between In-Arguments and Out-Arguments framerate
        // ===================================================================
        var sb = new StringBuilder();
        sb.Append("-y ");

        // Insert Input Frame Rate ONLY if enabled
        if (_correctRateOption && _framerate > 0)
        {
            sb.Append($"-framerate {_framerate} ");
        }

        // Input details
        sb.Append($"-f rawvideo -pixel_format rgba -video_size {_width}x{_height} ");

        // Insert Output Frame Rate ONLY if enabled
        if (!_correctRateOption && _framerate > 0)
        {
            sb.Append($"-framerate {_framerate} ");
        }

        // Input pipe specifier
        sb.Append("-i - ");

        // Video Sync Method
        sb.Append(_vfr ? "-vsync vfr " : "-vsync cfr ");

        // Video Codec and Quality
        sb.Append($"-c:v {codec} {qualityFlags}");

        // Pixel Format & Faststart/Stat
        sb.Append("-pix_fmt yuv420p -movflags +faststart ");

        // Output path
        sb.Append('"').Append(_outputPath.Replace("\"", "")).Append('"');
        // ===================================================================

        Debug.Log($"[Recorder] Attempting encoder: {codec}");

        var psi = new ProcessStartInfo
        {
            FileName = _ffmpegPath,
            Arguments = sb.ToString(),
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardError = true,
            RedirectStandardOutput = true,
            CreateNoWindow = true,
            StandardOutputEncoding = Encoding.UTF8
        };

        try
        {
            _process = Process.Start(psi);
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"[Recorder] Failed to launch FFmpeg: {ex.Message}");
            CleanupAndRetry();
            return;
        }

        // Stderr must be drained asynchronously; an unread full pipe would block ffmpeg and stall
        // the frame writes.
        var proc = _process;
        _process.ErrorDataReceived += (_, e) => { if (proc == _process) OnFfmpegLine(e.Data, enc); };
        _process.BeginErrorReadLine();

        _stdin = new BinaryWriter(_process.StandardInput.BaseStream);

        _worker = new Thread(Worker) { IsBackground = true };
        _worker.Start();
    }

    // ---------- ffmpeg log parser ----------
    void OnFfmpegLine(string line, Enc current)
    {
        if (string.IsNullOrEmpty(line)) return;

        // Log important FFmpeg messages for debugging
        if (line.Contains("Driver does not support") || line.Contains("Could not open encoder") ||
            line.Contains("No NVENC capable") || line.Contains("Error opening encoder") ||
            line.Contains("Failed to open codec") || line.Contains("Cannot load") ||
            line.Contains("not available") || line.Contains("Stream mapping:") ||
            line.Contains("using cpu capabilities:"))
        {
            Debug.Log($"[ffmpeg] {line}");
        }

        // Stderr kept for diagnostics is capped near 2000 characters; lines after that are not
        // stored.
        if (_stderrBuf.Length < 2000) _stderrBuf.AppendLine(line);

        // ---- blacklist detection ----
        if (line.Contains("Driver does not support") ||
            line.Contains("Could not open encoder") ||
            line.Contains("No NVENC capable") ||
            line.Contains("Error opening encoder") ||
            line.Contains("Failed to open codec in avcodec_open2") ||
            line.Contains("Cannot load") ||
            line.Contains("not available"))
        {
            lock (_fallbackLock)
            {
                if (!_faulted)
                {
                    CleanupAndRetry();
                }
            }
            return;
        }

        // ---- confirmation (optional) ----
        if (line.Contains("Stream mapping:") ||
            line.Contains("using cpu capabilities:") ||
            line.Contains("profile") ||
            line.Contains("frame="))
        {
            lock (_fallbackLock)
            {
                if (!_encoderConfirmed)
                {
                    _encoderConfirmed = true;
                    Debug.Log($"[Recorder] ✓ Successfully using {current} encoder");
                }
            }
        }
    }

    // ---------- main writer ----------
    void Worker()
    {
        try
        {
            while ((!_cts.IsCancellationRequested || !_queue.IsEmpty) && _worker == Thread.CurrentThread)
            {
                if (_queue.TryDequeue(out var f))
                {
                    try
                    {
                        _stdin.Write(f.Data);
                        _stdin.Flush();
                        // A failed write (the candidate's process has ended) drops the frame and the
                        // loop keeps going, so the next candidate can take over; Done is always
                        // invoked so the producer is never left waiting.
                        _encodedFrames++;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError($"[Recorder] Frame write error: {ex.Message}");
                    }
                    finally { f.Done?.Invoke(); }
                }
                else Thread.Sleep(1);
            }
        }
        finally
        {
            ShutdownProcess();
        }
    }

    /// <summary>
    /// Closing stdin signals end of input so ffmpeg can finalise the file, which the faststart
    /// option needs; it is killed only if it has not exited within 2 seconds.
    /// </summary>
    void ShutdownProcess()
    {
        try { _stdin?.Close(); } catch { }

        // A worker of an earlier candidate may get here after that candidate's process was disposed.
        if (_process != null && !HasExited(_process))
        {
            try { _process.StandardInput.Close(); } catch { }

            if (!_process.WaitForExit(2000))
                _process.Kill();
        }
    }

    static bool HasExited(Process process)
    {
        try { return process.HasExited; }
        catch (InvalidOperationException) { return true; }
    }

    private readonly object _fallbackLock = new object();  // dedicated guard for shared mutable state
}
