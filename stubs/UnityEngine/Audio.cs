// Stand-in for Unity's audio: AudioSource (plays a clip for its length in real time, nothing is heard), AudioClip, and UnityEngine.Audio's AudioMixer and AudioMixerGroup holding parameters by name.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A placeholder clip lasts one second.
        [SerializeField] float m_Length = 1f;
        [SerializeField] int m_Frequency = 44100;
        [SerializeField] int m_Channels = 2;
        AudioClip() { }
        public float length { get { return m_Length; } }
        public int frequency { get { return m_Frequency; } }
        public int channels { get { return m_Channels; } }
        public int samples { get { return (int)(m_Length * m_Frequency); } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Channels = channels, m_Frequency = frequency, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] AudioMixerGroup m_Output;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] bool m_Loop, m_Mute, m_PlayOnAwake = true;
        public float spatialBlend, panStereo, minDistance = 1f, maxDistance = 500f;
        public int priority = 128;
        public bool ignoreListenerPause, bypassEffects;

        // The playhead: while playing, position = (now - start) * pitch, in unscaled (real) time.
        bool touched, playing, paused;
        float start, pausedAt, pendingTime, oneShotEnd;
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
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        float Rate { get { return Mathf.Abs(m_Pitch) < 1e-6f ? 0f : Mathf.Abs(m_Pitch); } }
        float Length { get { return m_Clip != null ? m_Clip.length : 0f; } }

        // Play-on-awake starts the clip the first time the source is looked at while active; a source on an
        // inactive object or a disabled source has stopped.
        void Touch()
        {
            if (!touched) { touched = true; if (m_PlayOnAwake && m_Clip != null && isActiveAndEnabled) Play(); }
            if (!isActiveAndEnabled) { playing = paused = false; oneShotEnd = 0f; }
        }

        float Position { get { return paused ? pausedAt : playing ? (Now - start) * Rate : pendingTime; } }

        public bool isPlaying
        {
            get
            {
                Touch();
                if (Now < oneShotEnd) return true;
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
                else if (playing) start = Now - (Rate > 0 ? v / Rate : 0f);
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
            start = Now - (Rate > 0 ? pendingTime / Rate : 0f);
            pendingTime = 0f;
        }
        public void PlayDelayed(float delay) { Play(); start += delay; }
        public void Stop() { touched = true; playing = paused = false; pendingTime = 0f; oneShotEnd = 0f; }
        public void Pause() { Touch(); if (playing && !paused) { pausedAt = Position; paused = true; } }
        public void UnPause() { Touch(); if (paused) { paused = false; start = Now - (Rate > 0 ? pausedAt / Rate : 0f); } }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Touch();
            if (clip == null || !isActiveAndEnabled) return;
            oneShotEnd = Mathf.Max(oneShotEnd, Now + (Rate > 0 ? clip.length / Rate : 0f));
        }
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
        public bool ClearFloat(string name) { return values.Remove(name); }
    }

    public class AudioMixerGroup : Object
    {
        [SerializeField] AudioMixer m_AudioMixer;
        AudioMixerGroup() { }
        public AudioMixer audioMixer { get { return m_AudioMixer != null ? m_AudioMixer : AudioMixer.Shared; } }
    }
}
