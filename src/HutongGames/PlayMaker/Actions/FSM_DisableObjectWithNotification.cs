/*
 * When its state is entered, marks the ResourceMapEntity on the FSM's owner as not enabled, sets
 * its eventOnDisabled flag and finishes in the same frame. The owner must carry that component,
 * since otherwise GetComponent returns null and the assignments throw.
 */
using HutongGames.PlayMaker;
using GartaLin.Components;
using UnityEngine;
using GartaLin;
using GartaLin.Services;
using GartaLin.Classes;
using uFrame.Kernel;
using uFrame.Kernel.Interfaces;
using GartaLin.Commands;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Custom actions
    /// </summary>
    [UIHint(UIHint.Description)]
    [Tooltip("Custom actions")]
    public class FSM_DisableObjectWithNotification : FsmStateAction
    {
        public override void OnEnter()
        {
            Owner.GetComponent<ResourceMapEntity>().isEnabled = false;
            Owner.GetComponent<ResourceMapEntity>().eventOnDisabled = true;
            
            Finish();
        }
    }
}
