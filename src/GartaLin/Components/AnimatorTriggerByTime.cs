/*
 * Fires an animator trigger over and over, waiting a random minTime to maxTime seconds between
 * firings.
 */
using UnityEngine;

namespace GartaLin.Components
{
    public class AnimatorTriggerByTime : MonoBehaviour
    {
        public string triggerName = "action_idle";
        private Timer timer;
        public float minTime = 5f;
        public float maxTime = 10f;

        public void Awake()
        {
            InitTimer();
        }

        void InitTimer()
        {
            timer = new Timer(UnityEngine.Random.Range(minTime, maxTime), 1);
        }

        public void Update()
        {
            if (timer.Tick())
            {
                GetComponent<Animator>().SetTrigger(triggerName);

                // The bounds are read again on each restart, so an inspector change applies from
                // the next cycle.
                timer.Restart(Random.Range(minTime, maxTime));
            }
        }
    }
}
