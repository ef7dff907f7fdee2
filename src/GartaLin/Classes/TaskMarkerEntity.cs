/*
 * Pooled marker shown for a task target, with a normal or queued sprite and an optional number
 * label. Each time it is fetched from the pool, it replays its start animation if the animator has
 * one. It then reveals itself by raising the material's _ClipFactor from 0 to 1 over about 0.2
 * seconds.
 */
using GartaLin.Interfaces;
using UnityEngine;

namespace GartaLin.Classes
{
    public class TaskMarkerEntity : Entity
    {
        public Sprite normal;

        public Sprite queued;

        Material material;

        float clipFactor;

        float clipSpeed = 5;

        public ITaskTarget target;

        SpriteRenderer spriteRenderer;

        TextMesh text;

        public void Awake()
        {
            // Renderer.material gives this marker its own material instance, so its clip value
            // leaves other markers untouched.
            material = GetComponent<SpriteRenderer>().material;
            material.SetFloat("_ClipFactor", 0f);
            spriteRenderer = GetComponent<SpriteRenderer>();

            text = GetComponentInChildren<TextMesh>();
            if (text != null)
            {
                text.text = string.Empty;
            }
        }

        public void SetNormal(bool isNormal)
        {
            spriteRenderer.sprite = isNormal ? this.normal : queued;
        }

        public void SetIndex(int idx)
        {
            if (text != null)
            {
                // Only positive indices are shown; 0 or below clears the label.
                if (idx > 0)
                {
                    text.text = idx.ToString();
                }
                else
                {
                    text.text = string.Empty;
                }
            }
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();

            if (GetComponent<Animator>().HasState(0, Animator.StringToHash("start")))
            {
                GetComponent<Animator>().CrossFadeInFixedTime("start", 0f);
            }

            clipFactor = 0f;
        }

        public virtual void Update()
        {
            if (clipFactor < 1)
            {
                // At clipSpeed 5 the factor rises by 5 per second, so going from 0 to 1 takes
                // about 0.2 s; the last step may pass 1 slightly, and then updates stop.
                clipFactor += Time.deltaTime * clipSpeed;
                material.SetFloat("_ClipFactor", clipFactor);
            }
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            target = null;
        }
    }
}
