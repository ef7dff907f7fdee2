/*
 * Fades a sprite's alpha toward a target that other code sets, starting fully transparent. Awake
 * caches the renderer and zeroes the alpha. Update moves the cached colour toward TargetAlpha at a
 * fixed rate in unscaled time, but only once the uFrame kernel reports it is loaded.
 */
using GartaLin;
using UnityEngine;

namespace Assets.Game.Classes
{
    public class TutorialBlackScreen : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private float targetAlpha;
        const float show_speed_c = 3f;
        private Color mColor;

        public float TargetAlpha
        {
            // The getter is private, so other code can set the target but cannot read it back.
            private get { return targetAlpha; }
            set { targetAlpha = value; }
        }

        public void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            mColor = spriteRenderer.color;
            targetAlpha = 0;
            mColor.a = targetAlpha;
            spriteRenderer.color = mColor;
        }

        public void Update()
        {
            if (uFrame.Kernel.uFrameKernel.IsKernelLoaded && mColor.a != TargetAlpha)
            {
                if (mColor.a > TargetAlpha)
                {
                    // Unscaled time keeps the fade moving even when Time.timeScale is zero. At 3
                    // per second, a full fade from 0 to 1 takes about a third of a second. Max and
                    // Min stop the last step from overshooting the target.
                    mColor.a = Mathf.Max(mColor.a - Time.unscaledDeltaTime*show_speed_c, TargetAlpha);
                }
                else
                {
                    mColor.a = Mathf.Min(mColor.a + Time.unscaledDeltaTime*show_speed_c, TargetAlpha);
                }
                mColor.a = Mathf.Clamp01(mColor.a);
                spriteRenderer.color = mColor;
            }
        }
    }
}
