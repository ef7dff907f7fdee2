/*
 * Flies the raven once across the screen, right to left by default or between the given points,
 * and reports completion when the flight ends. Start hides every child state object, shows the fly
 * animator and starts the flight. SetIdle here only changes the state, so the inherited Update
 * switches to IDLE once the mover has no target, and this Update then returns true.
 */
using System;
using UnityEngine;

namespace GartaLin.Classes.AnimalActions
{
    public class RavenBirdFlyTask : AnimalBirdFlyTask
    {
        private bool started;

        private Vector3 startPoint;
        private Vector3 endPoint;
        public RavenBirdFlyTask(Vector3 startPoint = new Vector3(), Vector3 endPoint = new Vector3()) : base(0,0)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public override void Start()
        {
            base.Start();
            HideAllStates();
            (character as Animals.RavenBird).flyAnimator.gameObject.SetActive(true);
            character.transform.position = Vector3.left * 10000;
            SetMove();
            started = true;
        }

        void HideAllStates()
        {
            for (int i = 0; i < character.transform.childCount; i++)
            {
                character.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        public override void Stop()
        {
            base.Stop();
            HideAllStates();
            started = false;
        }

        public override bool Update()
        {
            base.Update();
            // The base constructor already leaves the state IDLE, so started keeps the task from
            // reporting done before Start has run.
            return started && currentState == eState.IDLE;
        }

        public override void SetMove()
        {
            currentState = eState.WALKING;

            // A point whose squared length is under 0.001 counts as unset and is replaced by a
            // random height 10% past the left edge for the end or past the right edge for the
            // start. The chosen points are stored, so a later flight reuses them.
            endPoint = Math.Abs(endPoint.sqrMagnitude) < 0.001f ? Camera.main.ScreenToWorldPoint(new Vector3(-Screen.width * 0.1f, UnityEngine.Random.Range(0, Screen.height))) : endPoint;
            endPoint.z = 0;

            startPoint = Math.Abs(startPoint.sqrMagnitude) < 0.001f ? Camera.main.ScreenToWorldPoint(new Vector3(+Screen.width * 1.1f, UnityEngine.Random.Range(0, Screen.height))) : startPoint;
            startPoint.z = 0;

            character.transform.position = startPoint;
            character.mover.Push(new MoverTargetPosition(endPoint));
        }

        public override void SetIdle()
        {
            currentState = eState.IDLE;
        }
    }
}
