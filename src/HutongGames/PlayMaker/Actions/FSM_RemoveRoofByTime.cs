/*
 * On entry, caches the SpriteRenderer of the chosen object and its two timeouts. On the next
 * update it hands them to the LevelRuleController resolved from the uFrame container, which
 * performs the removal with those values, and then finishes; without a renderer it just finishes.
 */
using HutongGames.PlayMaker;
using GartaLin.Components;
using UnityEngine;
using GartaLin;
using GartaLin.Services;
using GartaLin.Classes;
using uFrame.Kernel;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Custom actions
    /// </summary>
    [UIHint(UIHint.Description)]
    [Tooltip("Custom actions")]
    public class FSM_RemoveRoofByTime : FsmStateAction
    {
        public FsmGameObject fsmGameObject = new FsmGameObject();
        public FsmFloat maxTimeout = new FsmFloat();
        public FsmFloat maxWaitTimeout = new FsmFloat();

        private SpriteRenderer renderer;
        private float timeout;
        private float waitTimeout;

        public override void OnEnter()
        {
            renderer = null;
            if (fsmGameObject.Value != null)
            {
                renderer = fsmGameObject.Value.GetComponent<SpriteRenderer>();
            }
            // Both values are copied at entry, so later changes to the FSM variables do not affect
            // this run.
            timeout = maxTimeout.Value;
            waitTimeout = maxWaitTimeout.Value;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (renderer != null)
            {
                // The wait timeout is passed before the main timeout, the reverse of the field
                // order.
                uFrameKernel.Container.Resolve<LevelRuleController>().RemoveRoof(fsmGameObject.Value, renderer, waitTimeout, timeout);
            }
            Finish();
        }
    }
}
