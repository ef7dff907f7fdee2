/*
 * Plays random idle animations on a standing animal. A wait drawn between idleMin and idleMax
 * counts down on each update; when it runs out, the idle trigger is set and a new wait is drawn.
 * An OnInputDown event zeroes the wait, so a tap plays an idle on the next update.
 */
using UnityEngine;

namespace GartaLin.Classes.AnimalActions
{
    public class AnimalIdleTask : BrainTask
    {
        private float idleTimeout = 0f;
        private float idleTimeoutMin = 0;
        private float idleTimeoutMax = 0;
        private int idleCount;

        public AnimalIdleTask(float idleMin, float idleMax, int idleCount) : base()
        {
            this.idleTimeoutMin = idleMin;
            this.idleTimeoutMax = idleMax;
            this.idleCount = idleCount;
            SetIdle();
        }

        public void SetIdle()
        {
            idleTimeout = Random.Range(idleTimeoutMin, idleTimeoutMax);
        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);
            if(ev == "OnInputDown")
            {
                idleTimeout = 0f;
            }
        }

        public override bool Update()
        {
            idleTimeout -= Time.deltaTime;
            if (idleTimeout < 0)
            {
                if(idleCount > 1)
                {
                    // Random.Range with int arguments excludes the maximum, so idle_idx is 0 to
                    // idleCount - 1, e.g. 0, 1 or 2 for idleCount 3.
                    character.GetComponent<Animator>().SetFloat("idle_idx", Random.Range(0, idleCount));
                }
                character.GetComponent<Animator>().SetTrigger("idle");
                idleTimeout = Random.Range(idleTimeoutMin, idleTimeoutMax);
            }
            return false;
        }
    }
}
