/*
 * Plays a pooled sound by key once the level starts, stops it when the object is disabled and
 * restarts it when the object is enabled again. Enabling before LevelGameStart plays nothing,
 * because isLevelStarted is still false.
 */
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Classes.Pool;
using GartaLin.Services;
using UniRx;
using uFrame.Kernel;

namespace GartaLin.Components
{
    public class AmbientSound : uFrameComponent
    {
        public bool loop = true;
        public bool playOnStart = true;
        public string soundKey;
        private AudioPoolable currentSound;
        /// <summary>
        /// Set only by the LevelGameStart event; it is never reset.
        /// </summary>
        bool isLevelStarted = false;

        public void Awake()
        {
            // Subscribed in Awake so the level start is caught even if OnEnable ran earlier.
            this.OnEvent<LevelGameStart>().Subscribe(x => {
                OnLevelStarted();
            });
        }

        public void OnLevelStarted()
        {
            isLevelStarted = true;
            if (playOnStart)
            {
                currentSound = SoundManager.GetInstance().PlaySound(soundKey, loop);
            }
        }

        public void OnDisable()
        {
            if (currentSound != null)
            {
                currentSound.Stop();
                currentSound = null;
            }
        }

        public void OnEnable()
        {
            // Any old handle is stopped first, so re-enabling never leaves two copies of the sound
            // playing.
            if (playOnStart && isLevelStarted)
            {
                if (currentSound != null)
                {
                    currentSound.Stop();
                    currentSound = null;
                }               

                currentSound = SoundManager.GetInstance().PlaySound(soundKey, loop);
            }
        }
    }
}
