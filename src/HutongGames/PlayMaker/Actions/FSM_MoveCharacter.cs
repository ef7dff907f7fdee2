/*
 * Drives the owning object's Mover toward the object held in go and publishes a
 * PathRemoveObjectLinkCmd for that mover's GameObject, then checks every frame until the mover has
 * no target. The mover field links the two steps: OnEnter sets it and OnUpdate reads it.
 */
using HutongGames.PlayMaker;
using GartaLin;
using UnityEngine;
using uFrame.Kernel;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("Character control")]
    [Tooltip("Move character to position")]
    public class FSM_MoveCharacter : FsmStateAction {

        /// <summary>
        /// Looked up only when a target is present, so it stays null on an early finish.
        /// </summary>
        private Mover mover = null;

        [UIHint(UIHint.Variable)]
        [Tooltip("Target point")]
        public FsmGameObject go = new FsmGameObject();

        // ===================================================================================
        // Mono
        // ===================================================================================
        public override void Awake() {
            base.Awake();
        }
        // ===================================================================================
        // Public
        // ===================================================================================
        public override void Reset() {
            base.Reset();
            // With go cleared, OnEnter finishes at once until a target is assigned.
            go.Value = null;
        }
        public override void OnEnter() {
            if (go.Value != null) {
                mover = Owner.GetComponent<Mover>();
                mover.MoveTo(go.Value, 0);
                uFrameKernel.Instance.Publish(new PathRemoveObjectLinkCmd { target = mover.gameObject});
            }
             else
                Finish();
        }
        public override void OnUpdate() {
            base.OnUpdate();

            // Ends the action once the mover reports it has no target left.
            if (!mover.IsHaveTarget())
                Finish();
        }
    }
}
