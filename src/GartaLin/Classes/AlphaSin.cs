/*
 * Fades a sprite in and out in a loop once the kernel has loaded. The sprite stays transparent for
 * delay seconds, then its alpha rises linearly to maxAlpha over half of blinkTime and falls back
 * over the other half. It then waits cooldown seconds before repeating.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class AlphaSin : uFrame.Kernel.uFrameComponent
    {

        private SpriteRenderer spriteRenderer;
        public float blinkTime = 1;
        public float delay = 1;
        public float cooldown = 3;
        public float maxAlpha = 0.5f;


        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            StartCoroutine(_BlinkLoop());
        }

        IEnumerator _BlinkLoop()
        {
            // The colour is forced to white with zero alpha, so any tint set on the renderer is
            // replaced.
            spriteRenderer.color = new Color(1f, 1f, 1f, 0);
            yield return new WaitForSeconds(delay);
            while (true)
            {
                float time = blinkTime / 2f;
                while (time > 0)
                {
                    time -= Time.deltaTime;
                    // With blinkTime 1 and maxAlpha 0.5, 0.25 s left gives (1 - 0.5) * 0.5 = 0.25
                    // alpha.
                    spriteRenderer.color = new Color(1f, 1f, 1f, (1f - time * 2f / blinkTime) * maxAlpha);
                    yield return null;
                }

                time = blinkTime / 2f;
                while (time > 0)
                {
                    time -= Time.deltaTime;
                    spriteRenderer.color = new Color(1f, 1f, 1f, time * 2f / blinkTime * maxAlpha);
                    yield return null;
                }
                yield return new WaitForSeconds(cooldown);
            }
        }
    }
}
