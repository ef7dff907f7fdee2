/*
 * Publishes a ShowDialogueCmd with the given dialogue name through the uFrame kernel when its
 * state is entered, then finishes at once.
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
    /// Show dialogue
    /// </summary>
    [ActionCategory("Dialogues")]
    [Tooltip("Show dialogue")]
    public class FSM_ShowDialogue : FsmStateAction
    {
        /// <summary>
        /// Dialogue name
        /// </summary>
        [UIHint(UIHint.Description)]
        [Tooltip("Dialogue name")]
        public FsmString name = new FsmString();

        /// <summary>
        /// Clearing the name means a newly added action shows nothing until a name is set.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            name.Value = string.Empty;
        }

        public override void OnEnter()
        {
            // A null or empty name publishes nothing, but the action still finishes so the FSM
            // moves on.
            if (!string.IsNullOrEmpty(name.Value))
            {
                uFrameKernel.Instance.Publish(new ShowDialogueCmd() { name = name.Value });
            }
            Finish();
        }
    }
}
