/*
 * Publishes a GoalEventCmd carrying the ev string through the uFrame kernel as soon as its state
 * is entered, then finishes.
 */
using HutongGames.PlayMaker;
using GartaLin.Components;
using UnityEngine;
using GartaLin;
using GartaLin.Services;
using GartaLin.Classes;
using uFrame.Kernel;
using uFrame.Kernel.Interfaces;
using uFrame.Attributes;
using IniParser;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Trigger a quest event
    /// </summary>
    [ActionCategory("Quests")]
    [Tooltip("Trigger a quest event")]
    public class FSM_SendQuestEvent : FsmStateAction
    {
        /// <summary>
        /// Custom event to send
        /// </summary>
        [UIHint(UIHint.Description)]
        [Tooltip("Custom event to send")]
        public FsmString ev = new FsmString();

        public override void Reset()
        {
            base.Reset();
            // After Reset the event name is empty. An empty name is still published if it is left
            // unset, because OnEnter does not check it.
            ev.Value = string.Empty;
        }

        public override void OnEnter()
        {
            uFrameKernel.Instance.Publish(new GoalEventCmd() { ev = this.ev.Value });
            Finish();
        }
    }
}
