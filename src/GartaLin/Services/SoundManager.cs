/*
 * Plays pooled audio. A single component keeps a pool of AudioPoolable copies of one prefab and
 * hands them out for sound effects, for one music source and for a test sound, then returns each
 * copy to the pool once its source stops. Sound effects and the test sound go into playingSounds,
 * which Update scans each frame. The music source is not in that list, so it is never released and
 * Toggle leaves it alone. Optional timeouts stop a sound after a number of seconds, so the same
 * release path reclaims it. Music plays from the tracks name list, and Update picks a random track
 * whenever the music source falls silent.
 */
using System;
using System.Collections.Generic;
using GartaLin.Classes.Pool;
using GartaLin.Components;
using UnityEngine;
using UnityEngine.Audio;

namespace GartaLin.Services
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Clip names the music picks from; while the array is empty, Update does not touch the
        /// music source.
        /// </summary>
        public string[] tracks = { };

        /// <summary>
        /// Clips are found by their asset name through GetClipByName.
        /// </summary>
        public AudioClip[] _clips;
        public AudioMixerGroup sfxMixer;
        public AudioMixerGroup musicMixer;
        public AudioMixerGroup testMixer;

        /// <summary>
        /// Created in Awake; every source comes from it, fetched by the original's name.
        /// </summary>
        public PoolManager<AudioPoolable> poolManager;

        private static SoundManager Instance;

        public AudioPoolable original;

        public AudioPoolable musicTrack;

        /// <summary>
        /// Sounds still held by the manager; Update releases each one back to the pool once it
        /// stops.
        /// </summary>
        public List<AudioPoolable> playingSounds = new List<AudioPoolable>();
        /// <summary>
        /// Seconds left before a sound is stopped; only sounds started with a positive timeout have
        /// an entry.
        /// </summary>
        public Dictionary<AudioPoolable, float> timeouts = new Dictionary<AudioPoolable, float>();

        /// <summary>
        /// volume is a percentage: 50 becomes 0.5 before PreprocessVolume, and the result sets the
        /// TestVolume parameter of the test mixer.
        /// </summary>
        public void PlayTestSound(float volume)
        {
            float volumevalue =
                GartaLin.Classes.OptionsManager.PreprocessVolume(volume / 100.0f);
            testMixer.audioMixer.SetFloat("TestVolume", volumevalue);

            AudioPoolable sound = poolManager.Fetch(original.name);

            sound.GetSource().clip = GetClipByName("test");
            sound.GetSource().outputAudioMixerGroup = testMixer;
            sound.GetSource().loop = false;
            sound.GetSource().Play();

            playingSounds.Add(sound);
        }

        public static SoundManager GetInstance()
        {
            if (Instance == null)
            {
                return null;
            }

            return Instance;

        }

        public void Awake()
        {
            // A second manager destroys its own game object, so the first instance and its pool
            // stay in use across scene loads.
            if (Instance != null)
            {
                Destroy(this.gameObject);

                return;
            }

            Instance = this;


            DontDestroyOnLoad(this);

            // The pool makes copies with PopulateFunction and destroys them with DestroyFunction;
            // 15 copies are made up front.
            poolManager =
                new PoolManager<AudioPoolable>(PopulateFunction, DestroyFunction);

            poolManager.Create(original).Warmup(15);
        }

        public void MusicRandomOffset()
        {
            // Jumps to a random point between 10% and 50% of the clip, e.g. 20 to 100 seconds into
            // a 200-second clip; nothing happens while the music is not playing.
            if (musicTrack != null && musicTrack.GetSource().isPlaying)
            {
                musicTrack.GetSource().time = UnityEngine.Random.Range(musicTrack.GetSource().clip.length * 0.1f, musicTrack.GetSource().clip.length * 0.5f);
            }
        }

        public void PlayMusic(params string[] tracks)
        {
            // The first call only creates and routes the music source; Update starts it on the
            // next frame from the new list.
            if (musicTrack == null)
            {
                musicTrack = poolManager.Fetch(original.name);

                AudioSource source = musicTrack.GetSource();
                source.outputAudioMixerGroup = musicMixer;
            }
            else
            {
                // If any new name was already in the old list, the current clip keeps playing;
                // otherwise it is stopped so Update switches at once. E.g. with old a,b the new
                // list b,c keeps playing, d stops, and an empty call stops the music, which Update
                // then leaves silent.
                bool needsTransition = false;

                for (int i = 0; i < tracks.Length; i++)
                {
                    if (Array.IndexOf(this.tracks, tracks[i]) > -1)
                    {
                        needsTransition = true;
                    }
                }

                if (!needsTransition)
                {
                    musicTrack.GetSource().Stop();
                }
            }

            this.tracks = tracks;
        }

        /// <summary>
        /// A timeout above zero stops the sound after that many seconds; the default -1 adds none,
        /// so a looping sound without a timeout plays until something else stops it.
        /// </summary>
        public AudioPoolable PlaySound(Vector3 position, string name, bool isLoop = false, float timeout = -1)
        {
            AudioPoolable sound = poolManager.Fetch(original.name);

            sound.GetSource().clip = GetClipByName(name);
            sound.GetSource().outputAudioMixerGroup = sfxMixer;
            sound.GetSource().loop = isLoop;
            sound.GetSource().Play();
            sound.transform.position = position;

            playingSounds.Add(sound);

            if (timeout > 0)
            {
                timeouts.Add(sound, timeout);
            }

            return sound;
        }

        /// <summary>
        /// Same as the positional overload, but the sound is placed at the world origin.
        /// </summary>
        public AudioPoolable PlaySound(string name, bool isLoop = false, float timeout = -1)
        {
            AudioPoolable sound = poolManager.Fetch(original.name);

            sound.GetSource().clip = GetClipByName(name);
            sound.GetSource().outputAudioMixerGroup = sfxMixer;
            sound.GetSource().loop = isLoop;
            sound.GetSource().Play();
            sound.transform.position = Vector3.zero;

            playingSounds.Add(sound);

            if (timeout > 0)
            {
                timeouts.Add(sound, timeout);
            }

            return sound;
        }

        /// <summary>
        /// Linear search that returns the first clip with exactly this name, or null.
        /// </summary>
        public AudioClip GetClipByName(string name)
        {
            for (int i = 0; i < _clips.Length; i++)
            {
                if (_clips[i].name == name)
                {
                    return _clips[i];
                }
            }

            return null;
        }

        public void Update()
        {
            if (tracks.Length > 0)
            {
                // Needs musicTrack, which PlayMusic creates before it fills tracks. The int form
                // of Random.Range excludes its upper bound, so every index of tracks can come up;
                // rewinding makes the new clip start from the top.
                if (!musicTrack.GetSource().isPlaying)
                {
                    musicTrack.GetSource().clip = GetClipByName(tracks[UnityEngine.Random.Range(0, tracks.Length)]);
                    musicTrack.GetSource().Stop();
                    musicTrack.GetSource().time = 0;
                    musicTrack.GetSource().Play();
                }
            }

            // Keys are copied so values can be changed inside the loop. A timeout of 2 at 60
            // frames per second stops the sound after about 120 frames; the release loop below
            // then reclaims it.
            List<AudioPoolable> keys = new List<AudioPoolable>(timeouts.Keys);

            for (int i = 0; i < keys.Count; i++)
            {
                timeouts[keys[i]] -= Time.deltaTime;

                if (timeouts[keys[i]] < 0)
                {
                    keys[i].GetSource().Stop();
                }
            }

            // At most one stopped sound is released per frame, because removing it shifts the list
            // under the index.
            for (int i = 0; i < playingSounds.Count; i++)
            {
                if (!playingSounds[i].GetSource().isPlaying)
                {
                    poolManager.Release(playingSounds[i]);

                    if (timeouts.ContainsKey(playingSounds[i]))
                    {
                        timeouts.Remove(playingSounds[i]);
                    }

                    playingSounds.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Only sounds playing now are muted or set to full volume; the music source and sounds
        /// started later are not changed.
        /// </summary>
        public void Toggle(bool isOn)
        {
            if (!isOn)
            {
                for (int i = 0; i < playingSounds.Count; i++)
                {
                    playingSounds[i].GetSource().volume = 0;
                }
            }
            else
            {
                for (int i = 0; i < playingSounds.Count; i++)
                {
                    playingSounds[i].GetSource().volume = 1;
                }
            }
        }

        void DestroyFunction(AudioPoolable entity)
        {
            Destroy(entity.gameObject);
        }

        /// <summary>
        /// Copies keep the original's name instead of Unity's "(Clone)" suffix. When the original
        /// has no parent, the copy goes under the manager's child of that name, or to the scene
        /// root if there is no such child.
        /// </summary>
        AudioPoolable PopulateFunction(AudioPoolable original)
        {
            GameObject copy = Instantiate(original.gameObject);
            copy.name = original.name;
            copy.transform.SetParent(original.transform.parent == null ? transform.Find(copy.name) : original.transform.parent);
            return copy.GetComponent<AudioPoolable>();
        }
    }
}
