/*
 * Every so often, fades a lava bubble sprite in over about a second, plays its bubble animation,
 * waits three seconds and fades it out. The first wait is random between zero and the maximum, so
 * bubbles in the same scene start at different times. Later waits fall between the minimum and the
 * maximum.
 */
using UnityEngine;
using System.Collections;

namespace GartaLin.Classes {
	public class LavaBubbleAnimation : MonoBehaviour {

        public float idleTimeoutMin = 15.0f;
        public float idleTimeoutMax = 25.0f;

        Timer timer;

        SpriteRenderer spriteRenderer;
        Animator animator;

        void Awake() {

            animator = GetComponent<Animator>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            timer = new Timer(Random.Range(0, idleTimeoutMax), 1);

        }

        void RestartTimer() {
            timer.Restart(Random.Range(idleTimeoutMin, idleTimeoutMax));
        }

        void Update() {

            if (timer.Tick()) {
                StartCoroutine(_Animate());

                // Each later wait is drawn between idleTimeoutMin and idleTimeoutMax.
                RestartTimer();
            }

        }

        IEnumerator _Animate() {
            var t = 0f;

            while (t < 1f) {

                t += Time.deltaTime;

                spriteRenderer.color = new Color(1, 1, 1, t);

                yield return null;
            }

            animator.Play(Animator.StringToHash("Environment_Bubble_Start"));

            yield return new WaitForSeconds(3f);

            t = 1f;

            while (t > 0f) {

                t -= Time.deltaTime;

                spriteRenderer.color = new Color(1, 1, 1, t);

                yield return null;
            }

            // The fade loop can end with alpha slightly below zero, so this sets it to exactly 0.
            spriteRenderer.color = new Color(1, 1, 1, 0);
        }


    }
}
