/*
 * Turns the chosen object's ResourceMapEntity back on, clears its eventOnDisabled flag, publishes
 * a GoalUpdateAttentionCmd through the uFrame kernel and finishes at once.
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
    public class FSM_EnableObject : FsmStateAction
    {
        public FsmGameObject gameObject = new FsmGameObject();
        public override void OnEnter()
        {
            // The gameObject variable must be set and its object must carry a ResourceMapEntity,
            // or these assignments throw.
            gameObject.Value.GetComponent<ResourceMapEntity>().isEnabled = true;
            gameObject.Value.GetComponent<ResourceMapEntity>().eventOnDisabled = false;
            uFrameKernel.Instance.Publish(new GoalUpdateAttentionCmd());
            Finish();
        }
    }
}
