/*
 * Desyncs identical animated objects by advancing each animator a random 0 to 3 seconds and
 * setting a random speed.
 */
using Shop.Service;
using UnityEngine;

namespace GartaLin.Components
{
    public class AnimatorRandomStartSpeed : MonoBehaviour
    {
        public float maxRandomTime = 3f;
        public float speedRandomAmount = 0.15f;

        public void Awake()
        {
            var anim = GetComponent<Animator>();

            anim.Update(Random.Range(0f, maxRandomTime));
            // With the default 0.15 the speed falls between 0.85 and 1.15.
            anim.speed = Random.Range(1f - speedRandomAmount, 1f + speedRandomAmount);
        }
    }
}
