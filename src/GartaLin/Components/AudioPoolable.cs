/*
 * An AudioSource wrapper for the sound pool, named after its GameObject, which is stopped and
 * reset to full volume when it goes back to the pool.
 */
using UnityEngine;
using GartaLin.Classes.Pool;

namespace GartaLin.Components
{
    public class AudioPoolable : MonoBehaviour, IPoolable
    {

        private AudioSource source;

        public void Awake()
        {
            source = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Uses Stop rather than Pause, so Continue plays the clip from its start.
        /// </summary>
        public void Pause()
        {
            if (source != null)
            {
                source.Stop();
            }
        }

        public void Continue()
        {
            if (source != null)
            {
                source.Play();
            }
        }

        public void Stop()
        {
            if (source != null)
            {
                source.Stop();
            }
        }

        public AudioSource GetSource()
        {
            return source;
        }

        public string GetPoolName()
        {
            return name;
        }

        public void OnPoolFetch()
        {
        }

        /// <summary>
        /// Volume goes back to 1 so the next user does not inherit a fade.
        /// </summary>
        public void OnPoolRelease()
        {
            
            source.Stop();
            source.volume = 1;
        }
    }
}
