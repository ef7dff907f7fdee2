// Stand-in for Unity's audio: AudioSource (plays a clip for its length in real time, nothing is heard), AudioClip, and UnityEngine.Audio's AudioMixer and AudioMixerGroup holding parameters by name.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A placeholder clip lasts one second.
        [SerializeField] float m_Length = 1f;
        AudioClip() { }
        public float length { get { return m_Length; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] AudioMixerGroup m_Output;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop, m_PlayOnAwake = true;

        // The playhead: while playing, position = now - start, in unscaled (real) time.
        bool touched, playing, paused;
        float start, pausedAt, pendingTime;
        AudioSource() { }

        static float Now { get { return Time.unscaledTime; } }
        static readonly System.Collections.Generic.List<AudioSource> started = new System.Collections.Generic.List<AudioSource>();

        static void LogStarted()
        {
            Engine.AfterUpdate -= LogStarted;
            foreach (AudioSource source in started.ToArray())
            {
                if (source == null || source.m_Clip == null) continue;
                Vector3 at = source.transform.position;
                Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Sound {0}{1} at ({2:0.##}, {3:0.##})", source.m_Clip.name, source.loop ? " (loop)" : "", at.x, at.y));
            }
            started.Clear();
        }

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_Output; } set { m_Output = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        float Length { get { return m_Clip != null ? m_Clip.length : 0f; } }

        // Play-on-awake starts the clip the first time the source is looked at while active; a source on an
        // inactive object or a disabled source has stopped.
        void Touch()
        {
            if (!touched) { touched = true; if (m_PlayOnAwake && m_Clip != null && isActiveAndEnabled) Play(); }
            if (!isActiveAndEnabled) { playing = paused = false; }
        }

        float Position { get { return paused ? pausedAt : playing ? Now - start : pendingTime; } }

        public bool isPlaying
        {
            get
            {
                Touch();
                if (!playing || paused || m_Clip == null) return false;
                return m_Loop || Position < Length;
            }
        }

        public float time
        {
            get { Touch(); float p = Position, len = Length; return len <= 0 ? 0f : m_Loop ? Mathf.Repeat(p, len) : Mathf.Min(p, len); }
            set
            {
                Touch();
                float v = Mathf.Max(0f, value);
                if (paused) pausedAt = v;
                else if (playing) start = Now - v;
                else pendingTime = v;
            }
        }

        public void Play()
        {
            touched = true;
            if (m_Clip == null) { playing = false; return; }
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true; paused = false;
            // Logged when the frame's sound is heard, by which time the caller has placed the source.
            if (started.Count == 0) Engine.AfterUpdate += LogStarted;
            started.Add(this);
            start = Now - pendingTime;
            pendingTime = 0f;
        }
        public void Stop() { touched = true; playing = paused = false; pendingTime = 0f; }
        public void Pause() { Touch(); if (playing && !paused) { pausedAt = Position; paused = true; } }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        static AudioMixer shared;
        // The mixer of every placeholder group, so that all their parameters live together.
        internal static AudioMixer Shared { get { return shared ?? (shared = new AudioMixer { name = "AudioMixer" }); } }

        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        AudioMixer() { }

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        [SerializeField] AudioMixer m_AudioMixer;
        AudioMixerGroup() { }
        public AudioMixer audioMixer { get { return m_AudioMixer != null ? m_AudioMixer : AudioMixer.Shared; } }
    }
}
