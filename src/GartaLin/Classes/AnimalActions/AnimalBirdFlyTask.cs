/*
 * Moves a bird that waits offscreen for a random idle time, then flies once across the screen
 * between random heights and goes back to waiting. In IDLE, Update counts down the wait and calls
 * SetMove, which places the bird just beyond one side edge and pushes a target on the mover. When
 * the mover has no target left, SetIdle draws a new wait and parks the bird far away. Update
 * always returns false, so this task never reports itself finished.
 */
using UnityEngine;

namespace GartaLin.Classes.AnimalActions
{
    public class AnimalBirdFlyTask : BrainTask
    {
        protected enum eState
        {
            IDLE,
            WALKING
        }

        protected eState currentState;
        private float idleTimeout = 0f;
        private float idleTimeoutMin = 0;
        private float idleTimeoutMax = 0;

        public AnimalBirdFlyTask(float idleMin, float idleMax) : base()
        {
            this.idleTimeoutMin = idleMin;
            this.idleTimeoutMax = idleMax;
            SetIdle();
        }

        public virtual void SetIdle()
        {
            currentState = eState.IDLE;
            idleTimeout = Random.Range(idleTimeoutMin, idleTimeoutMax);
            // SetIdle also runs from the constructor, so character is checked before it is used.
            if(this.character != null)
            {
                character.transform.position = Vector3.left * 10000;
            }
        }

        public override void Start()
        {
            base.Start();
            character.transform.position = Vector3.left * 10000;
        }

        public virtual void SetMove()
        {
            currentState = eState.WALKING;
            // Both points lie 10% of the screen width beyond the left and right edges, so the bird
            // enters and leaves out of view.
            Vector3 start = Camera.main.ScreenToWorldPoint(new Vector3(-Screen.width * 0.1f, Random.Range(0, Screen.height)));
            Vector3 end = Camera.main.ScreenToWorldPoint(new Vector3(+Screen.width * 1.1f, Random.Range(0, Screen.height)));

            start.z = 0;
            end.z = 0;
            // On a coin flip the two points swap, so the bird flies either way.
            if(Random.Range(0f, 1f) < 0.5f)
            {
                Vector3 swap = start;
                start = end;
                end = swap;
            }

            character.transform.position = start;
            character.mover.Push(new MoverTargetPosition(end));
        }

        public override bool Update()
        {
            if (currentState == eState.IDLE)
            {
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

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);
        }
    }
}
