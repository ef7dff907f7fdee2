/*
 * Runs the raven's theft from its current target as a state machine driven mostly by animation
 * events. BEGIN shows the fly-to-main animator, and the fly_to_main event switches to STEAL, where
 * a timer runs until stealingTime passes or awayCount hits have landed. hit_begin counts a hit and
 * shows the hit animator, and hit returns to stealing. main_to_fly sets EXIT, which makes Update
 * report the task done. Stop then settles the outcome with the target.
 */
using UnityEngine;
using GartaLin.Classes.Animals;

namespace GartaLin.Classes.AnimalActions
{
    public sealed class RavenStealing : BrainTask
    {
        private enum eState 
        {
            BEGIN,
            STEAL,
            HIT,
            END,
            EXIT
        }

        private const string kFlyToMainEventKey = "fly_to_main";
        private const string kMainToFlyEventKey = "main_to_fly";
        private const string kHitEventKey = "hit";

        private readonly float stealingTime;
        private readonly int awayCount;

        private float timeout;
        private int count;

        private eState currentState;

        private bool success;

        public RavenStealing(float stealingTime, int awayCount)
        {
            this.stealingTime = stealingTime;
            this.awayCount = awayCount;

            this.timeout = 0f;
            this.count = 0;

            this.currentState = eState.BEGIN;
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Stop()
        {
            base.Stop();

            RavenBird raven = character as RavenBird;
            if (raven != null)
            {
                // OnTaskFinished is called only when the time ran out with fewer than awayCount
                // hits; the stealing flag is cleared and the target dropped in every case.
                if(success)
                {
                    raven.currentTarget.OnTaskFinished();
                }

                raven.currentTarget.SetStealing(false);
                raven.currentTarget = null;
            }
        }

        public override bool Update()
        {
            switch(currentState)
            {
                case eState.BEGIN: 
                    BeginUpdate();
                    break;

                case eState.STEAL: 
                    StealUpdate();
                    break;

                case eState.END:
                    break;

                case eState.HIT:
                    break;
            }

            return currentState == eState.EXIT;
        }

        private void BeginUpdate()
        {
            RavenBird raven = character as RavenBird;
            // The activeSelf check keeps the children from being hidden and shown again on every
            // frame.
            if (raven != null && !raven.flyToMainAnimator.gameObject.activeSelf)
            {
                HideAllStates();
                raven.flyToMainAnimator.gameObject.SetActive(true);
            }
        }

        private void StealUpdate()
        {
            // The timer advances only in STEAL, so it pauses while a hit animation plays.
            timeout += Time.deltaTime;

            if(timeout >= stealingTime || count >= awayCount)
            {
                currentState = eState.END;
                RavenBird raven = character as RavenBird;
                if (raven != null && !raven.mainToAnimator.gameObject.activeSelf)
                {
                    HideAllStates();
                    raven.mainToAnimator.gameObject.SetActive(true);
                }

                // With stealingTime 5 and awayCount 3, 5 s with 2 hits counts as success. A third
                // hit leaves count at 3, so the next STEAL update ends the theft without success.
                if(timeout >= stealingTime && count < awayCount)
                {
                    success = true;
                }
            }
        }

        /// <summary>
        /// Deactivates every child of the character so that only the animator turned on next is
        /// visible.
        /// </summary>
        void HideAllStates()
        {
            for (int i = 0; i < character.transform.childCount; i++)
            {
                character.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);
            switch(ev)
            {
                case kFlyToMainEventKey:
                    EnableStealing();
                    break;

                case "hit_begin":
                    // Hits past the limit are ignored, so count never goes past awayCount.
                    if(count >= awayCount) { break; }
                    currentState = eState.HIT;
                    RavenBird raven = character as RavenBird;
                    if (raven != null && !raven.hitAnimator.gameObject.activeSelf)
                    {
                        HideAllStates();
                        raven.hitAnimator.gameObject.SetActive(true);
                    }
                    count += 1;
                    break;

                case kHitEventKey:
                    EnableStealing();

                    break;

                case kMainToFlyEventKey:
                      // EXIT is reached only through this event, so the task ends after the
                      // fly-away animation and not when the timer runs out.
                      currentState = eState.EXIT;
                    break;
            }
        }

        private void EnableStealing()
        {
            currentState = eState.STEAL;
            RavenBird raven = character as RavenBird;
            if (raven != null && !raven.stealAnimator.gameObject.activeSelf)
            {
                HideAllStates();
                raven.stealAnimator.gameObject.SetActive(true);
            }
        }
    }
}
