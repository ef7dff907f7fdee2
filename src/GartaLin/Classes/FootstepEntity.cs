/*
 * Fades a footprint sprite in and out. The sprite starts invisible, waits the given delay, fades
 * in at 8 alpha per second (about 0.125 s), holds for 0.6 s, then fades out at 4 per second (about
 * 0.25 s).
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes 
{
    public class FootstepEntity : MapEntity
    {
        public FootstepEntity()
        {
        }

        public override void Awake()
        {
            base.Awake();
            renderer = GetComponent<SpriteRenderer>();
        }

        public void Animate(float delay)
        {
            StartCoroutine(_Animate(delay));
        }

        public IEnumerator _Animate(float delay)
        {
            // Alpha is set to zero first, so the footprint stays hidden during the delay.
            renderer.color = new Color(1f, 1f, 1f, 0f);
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            float alpha = 0;
            while (alpha < 1f)
            {
                alpha += Time.deltaTime * 8f;
                // Clamping keeps the last frame at exactly full opacity.
                if (alpha > 1f)
                    alpha = 1f;
                renderer.color = new Color(1f, 1f, 1f, alpha);
                yield return null;
            }
            yield return new WaitForSeconds(0.6f);

            alpha = 1f;
            while (alpha > 0f)
            {
                alpha -= Time.deltaTime * 4f;
                if (alpha < 0)
                    alpha = 0f;
                renderer.color = new Color(1f, 1f, 1f, alpha);
                yield return null;
            }
        }   

        /// <summary>
        /// The sprite renderer is cached in Awake and used by _Animate.
        /// </summary>
        private SpriteRenderer renderer;
    }
}
