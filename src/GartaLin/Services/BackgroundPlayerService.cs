/*
 * Plays ambient sound forever once set up. After a random wait of 10 to 19 whole seconds, it picks
 * a random BackgroundAudio currently in the scene and plays its clip. It then waits for the clip
 * to finish before starting the next wait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using GartaLin.Interfaces;
using static GartaLin.Extensions;
using GartaLin.Delegates;
using GartaLin.Utils;
using GartaLin.Classes;
using GartaLin.Components;

namespace GartaLin.Services
{
    public class ShowAttentionCmd
    {
        public IHintable target;
    }

    public class ClearAttentionCmd {}

    public class HideAttentionCmd
    {
        public IHintable target;
    }
    
    public class BackgroundPlayerService : uFrame.Kernel.SystemServiceMonoBehavior
    {
        public override void Setup()
        {
            base.Setup();

            StartCoroutine(PlayBackgroundLoop());
        }
        
        public IEnumerator PlayBackgroundLoop()
        {
            while (true)
            {
                // Random.Range with ints excludes the upper bound, so waits are 10 to 19 seconds.
                yield return new WaitForSeconds(UnityEngine.Random.Range(10, 20));

                var clips = GameObject.FindObjectsOfType<BackgroundAudio>();

                if (clips.Length > 0)
                {
                    var clip = clips[UnityEngine.Random.Range(0, clips.Length)];

                    var audio = SoundManager.GetInstance().PlaySound(clip.audioName, false);
                    // Polls every half second so clips never overlap; if no BackgroundAudio
                    // exists, the loop just waits again.
                    while (audio.GetComponent<AudioSource>().isPlaying)
                    {
                        yield return new WaitForSeconds(0.5f);
                    }
                }
            }
        }
    }
}
