/*
 * Requests floating text over a game object by publishing ShowFloatText with the object's world
 * position and the text passed through TR._. With no object nothing is published. The action
 * finishes in the same frame either way.
 */
using HutongGames.PlayMaker;
using GartaLin.Components;
using UnityEngine;
using GartaLin;
using GartaLin.Services;
using uFrame.Kernel;
using uFrame.Kernel.Interfaces;
using uFrame.Attributes;
using IniParser;
using GartaLin.Commands;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Custom actions
    /// </summary>
    [UIHint(UIHint.Description)]
    [Tooltip("Custom actions")]
    public class FSM_ShowFlyingText : FsmStateAction
    {
        public FsmGameObject gameObject = new FsmGameObject();
        public FsmString text = new FsmString();

        public override void OnEnter()
        {
            if (gameObject.Value != null)
            {
                uFrameKernel.Instance.Publish(new ShowFloatText() { position = gameObject.Value.transform.position, text = TR._(text.Value) });
            }
            Finish();
        }
    }
}
