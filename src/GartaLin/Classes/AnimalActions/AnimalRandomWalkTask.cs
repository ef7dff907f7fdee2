/*
 * Makes an animal alternate between idling and walking to random points inside a fixed rectangle.
 * In IDLE, Update counts down the wait and fires the idle trigger partway through it. When the
 * wait ends, SetMove pushes a random target on the mover, and once the mover has no target left
 * SetIdle draws a new wait.
 */
using UnityEngine;

namespace GartaLin.Classes.AnimalActions
{
    public class AnimalRandomWalkTask : BrainTask
    {
        private enum eState
        {
            IDLE,
            WALKING
        }

        private Rect rect;
        private eState currentState;
        private float idleTimeout = 0f;
        private float idleTriggerTimeout = 0f;
        private float idleTimeoutMin = 0;
        private float idleTimeoutMax = 0;

        public AnimalRandomWalkTask(Rect rect, float idleMin, float idleMax) : base()
        {
            this.rect = rect;
            this.idleTimeoutMin = idleMin;
            this.idleTimeoutMax = idleMax;
            SetIdle();
        }

        public void SetIdle()
        {
            currentState = eState.IDLE;
            idleTimeout = Random.Range(idleTimeoutMin, idleTimeoutMax);
            // The idle animation is due halfway through the wait, e.g. at 4 s of an 8 s wait.
            idleTriggerTimeout = idleTimeout / 2f;
        }

        public void SetMove()
        {
            currentState = eState.WALKING;
            float x = Random.Range(rect.xMin, rect.xMax);
            float y = Random.Range(rect.yMin, rect.yMax);
            character.mover.Push(new MoverTargetPosition(new Vector3(x, y, 0)));
        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);
            if (ev == "OnInputDown")
            {
                // A tap ends the current wait, so the animal starts walking on the next update;
                // while walking, SetIdle overwrites this value anyway.
                idleTimeout = 0f;
            }
        }

        public override bool Update()
        {
            if (currentState == eState.IDLE)
            {
                idleTriggerTimeout -= Time.deltaTime;
                if (idleTriggerTimeout <= 0)
                {
                    // About half the wait is left at this point, so the new trigger time lies
                    // beyond it and the idle plays once per wait; e.g. an 8 s wait fires at 4 s
                    // and resets the trigger to 8 s.
                    idleTriggerTimeout = idleTimeout * 2f;
                    character.GetComponent<Animator>().SetTrigger("idle");
                }

                idleTimeout -= Time.deltaTime;
                if (idleTimeout < 0)
                {
                    SetMove();
                }
            }
            else if (currentState == eState.WALKING)
            {
                if (!character.mover.IsHaveTarget())
                {
                    SetIdle();
                }
            }
            return false;
        }
    }
}
