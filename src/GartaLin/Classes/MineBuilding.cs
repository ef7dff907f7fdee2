/*
 * A resource node that can be worked a limited number of times, given by count, before it empties.
 * Its child transforms are alternative looks, one active at a time: KernelLoaded shows child 1,
 * and the task that brings count to zero switches to child 0 and marks the mine EMPTY. The base
 * finish logic runs only at that point. Input callbacks pass through only while the mine is
 * non-empty, and GetStack reports the first produced resource scaled by the remaining count.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class MineBuilding : ResourceMapEntity
    {

        private Transform[] stateTransforms;
        private eState currentState;

        private enum eState
        {
            NONEMPTY,
            EMPTY
        }

        public bool isInvisibleInteract = true;

        public int count = 2;

        public MineBuilding()
        {

        }

        public override void Awake()
        {
            base.Awake();
            // Keeps the emptied mine on the path and active so its empty look stays on the map.
            this.removeFromPathOnFinished = false;
            this.deactivateOnFinished = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            this.InitializeStates();

            // Child 1 is the starting look; with fewer than two children none is shown.
            SetState(1);
        }

        public virtual void SetState(int idx)
        {
            for (int i = 0; i < stateTransforms.Length; ++i)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        public virtual void InitializeStates()
        {
            // Children are captured in hierarchy order and all hidden until SetState picks one.
            stateTransforms = new Transform[transform.childCount];
            for (int i = 0; i < stateTransforms.Length; ++i)
            {
                stateTransforms[i] = transform.GetChild(i);
                stateTransforms[i].gameObject.SetActive(false);
            }
        }

        public override void OnInputEnter()
        {
            if (currentState == eState.NONEMPTY)
                base.OnInputEnter();
        }

        public override void OnInputExit()
        {
            if (currentState == eState.NONEMPTY)
                base.OnInputExit();
        }

        public override void OnInputDown()
        {
            if (currentState == eState.NONEMPTY)
                base.OnInputDown();
        }

        public override Resource[] GetStack()
        {
            if (this.produce.Length > 0)
            {
                // Example: produce[0] of 5 units with count 2 reports a single stack of 10.
                return new Resource[] { new Resource(this.produce[0].Type, this.produce[0].Count * this.count) };
            }
            else
            {
                return base.GetStack();
            }
        }

        public override void OnTaskFinished()
        {
            // Each finished task uses up one charge; only the one reaching zero calls
            // base.OnTaskFinished.
            this.count--;

            if (this.count == 0)
            {
                this.currentState = eState.EMPTY;
                SetState(0);
                base.OnTaskFinished();
                // DontRequireReceiver lets the message pass silently when no component handles
                // DisableHighlighting.
                gameObject.SendMessage("DisableHighlighting", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
