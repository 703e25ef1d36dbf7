// Stand-in for Unity's UnityEngine.Video: a VideoPlayer that prepares and plays on the frame loop without decoding anything.
// Prepare/Play finish on the next frame: a url that names a missing local file then raises errorReceived; any other url
// or clip is prepared. The playhead advances with the frame loop at playbackSpeed; a clip's length ends it (loopPointReached).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30.0;
        public uint width { get; set; } = 1920;
        public uint height { get; set; } = 1080;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        public event EventHandler prepareCompleted, started, loopPointReached, seekCompleted, frameDropped;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;

        static readonly List<VideoPlayer> s_Players = new List<VideoPlayer>();
        static bool s_Hooked;

        string m_Url = "";
        VideoClip m_Clip;
        bool m_Preparing, m_PlayWhenPrepared, m_Started;
        readonly Dictionary<ushort, float> m_Volumes = new Dictionary<ushort, float>();
        readonly Dictionary<ushort, bool> m_Mutes = new Dictionary<ushort, bool>();

        public VideoSource source { get; set; } = VideoSource.VideoClip;
        public string url { get => m_Url; set { m_Url = value ?? ""; source = VideoSource.Url; Reset(); } }
        public VideoClip clip { get => m_Clip; set { m_Clip = value; source = VideoSource.VideoClip; Reset(); } }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
        public RenderTexture targetTexture { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        public long frame { get => (long)(time * frameRate); set => time = value / Math.Max(frameRate, 1e-6f); }
        public ulong frameCount => m_Clip != null ? (m_Clip.frameCount > 0 ? m_Clip.frameCount : (ulong)(m_Clip.length * m_Clip.frameRate)) : 0;
        public float frameRate => m_Clip != null ? (float)m_Clip.frameRate : 30f;
        public double length => m_Clip != null ? (m_Clip.length > 0 ? m_Clip.length : frameCount / Math.Max(frameRate, 1e-6f)) : 0;
        public uint width => m_Clip?.width ?? 0;
        public uint height => m_Clip?.height ?? 0;

        void Reset() { isPrepared = false; m_Preparing = false; isPlaying = false; time = 0; m_Started = false; }

        string Problem()
        {
            if (source == VideoSource.VideoClip) return m_Clip == null ? "No video clip" : null;
            if (string.IsNullOrEmpty(m_Url)) return "No url";
            if (Uri.TryCreate(m_Url, UriKind.Absolute, out var uri) && !uri.IsFile) return null;
            var path = uri != null && uri.IsFile ? uri.LocalPath : m_Url;
            return File.Exists(path) ? null : "Cannot read file " + m_Url;
        }

        public void Prepare()
        {
            if (isPrepared || m_Preparing) return;
            m_Preparing = true;
            Hook();
        }
        public void Play()
        {
            if (!isPrepared) { m_PlayWhenPrepared = true; Prepare(); if (!m_Preparing) m_PlayWhenPrepared = false; return; }
            isPlaying = true;
            Hook();
            if (!m_Started) { m_Started = true; started?.Invoke(this); }
        }
        public void Pause() { if (!isPrepared) return; isPlaying = false; }
        public void Stop() { isPlaying = false; m_PlayWhenPrepared = false; isPrepared = false; m_Preparing = false; time = 0; m_Started = false; }
        public void StepForward() { if (isPrepared) { time += 1.0 / Math.Max(frameRate, 1e-6f); isPlaying = false; frameReady?.Invoke(this, frame); } }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) => m_Volumes[trackIndex] = volume;

        void Hook()
        {
            if (!s_Players.Contains(this)) s_Players.Add(this);
            if (s_Hooked) return;
            s_Hooked = true;
            FrameLoop.EngineUpdate += TickAll;
        }

        static void TickAll(float dt)
        {
            foreach (var vp in s_Players.ToArray())
            {
                if (!vp) { s_Players.Remove(vp); continue; }
                vp.Advance(Time.unscaledDeltaTime);
            }
        }

        void Advance(float dt)
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            if (m_Preparing)
            {
                m_Preparing = false;
                var p = Problem();
                if (p != null) { m_PlayWhenPrepared = false; errorReceived?.Invoke(this, p); return; }
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                if (m_PlayWhenPrepared) { m_PlayWhenPrepared = false; Play(); }
                return;
            }
            if (!isPlaying) return;
            time += dt * playbackSpeed;
            if (sendFrameReadyEvents) frameReady?.Invoke(this, frame);
            double len = length;
            if (len > 0 && time >= len)
            {
                loopPointReached?.Invoke(this);
                if (isLooping) time %= len;
                else { time = len; isPlaying = false; }
            }
        }
    }
}
