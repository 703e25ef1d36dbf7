// Stand-in for Unity's audio: nothing is heard. AudioSource keeps its settings and its playhead moves with the frame loop,
// so isPlaying ends when the clip's length is reached (unless it loops).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public sealed class AudioClip : Object
    {
        float[] m_Data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        internal AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, Action<float[]> pcmreadercallback)
            => Create(name, lengthSamples, channels, frequency, stream);
        public bool GetData(float[] data, int offsetSamples) { Array.Copy(m_Data, Math.Min(offsetSamples * channels, m_Data.Length), data, 0, Math.Min(data.Length, Math.Max(0, m_Data.Length - offsetSamples * channels))); return true; }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        static readonly List<AudioSource> s_Sources = new List<AudioSource>();
        static bool s_Hooked;
        bool m_Playing, m_Paused;
        float m_Delay;
        readonly List<float> m_OneShots = new List<float>();

        public AudioSource() { if (!s_Hooked) { s_Hooked = true; FrameLoop.EngineUpdate += TickAll; } s_Sources.Add(this); }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float time { get; set; }
        public bool isPlaying => (m_Playing && !m_Paused) || m_OneShots.Count > 0;

        public void Play() { if (clip == null) return; m_Playing = true; m_Paused = false; time = 0f; m_Delay = 0f; }
        public void Play(ulong delay) => PlayDelayed(delay / 44100f);
        public void PlayDelayed(float delay) { Play(); m_Delay = delay; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) m_OneShots.Add(clip.length); }
        public void Stop() { m_Playing = false; m_Paused = false; time = 0f; m_OneShots.Clear(); }

        static void TickAll(float dt)
        {
            foreach (var s in s_Sources.ToArray())
            {
                if (s.m_Destroyed) { s_Sources.Remove(s); continue; }
                if (s.m_GameObject != null && s.isActiveAndEnabled) s.Advance(AudioListener.pause && !s.ignoreListenerPause ? 0f : dt);
            }
        }
        void Advance(float dt)
        {
            for (int i = m_OneShots.Count - 1; i >= 0; i--) { m_OneShots[i] -= dt; if (m_OneShots[i] <= 0f) m_OneShots.RemoveAt(i); }
            if (!m_Playing || m_Paused || clip == null) return;
            if (m_Delay > 0f) { m_Delay -= dt; return; }
            time += dt * Math.Abs(pitch);
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f) time %= clip.length;
                else { m_Playing = false; time = 0f; }
            }
        }
    }

    public sealed class AudioListener : AudioBehaviour
    {
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
}
