/*
 * On entry, removes the roof in go through its RoofEntity when it has one; otherwise it simply
 * deactivates the object. It finishes in the same frame, and an unset go does nothing.
 */
using HutongGames.PlayMaker;
using GartaLin.Components;
using UnityEngine;
using GartaLin;
using System.Collections.Generic;
using GartaLin.Services;
using GartaLin.Classes;
using uFrame.Kernel;
using uFrame.Kernel.Interfaces;
using uFrame.Attributes;
using GartaLin.Commands;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Remove roof
    /// </summary>
    [ActionCategory("Roofs")]
    [Tooltip("Remove roof")]
    public class FSM_RemoveRoof : FsmStateAction
    {
        /// <summary>
        /// Roof object
        /// </summary>
        [UIHint(UIHint.Description)]
        [Tooltip("Roof object")]
        public FsmGameObject go = new FsmGameObject();

        public override void Reset()
        {
            base.Reset();
            go.Value = null;
        }

        public override void OnEnter()
        {
            if (go.Value != null)
            {
                // An object without a RoofEntity is still hidden, through SetActive(false), so the
                // action needs no roof component to take effect.
                RoofEntity roof = go.Value.GetComponent<RoofEntity>();
                if (roof != null)
                {
                    roof.Remove();
                }
                else
                {
                    go.Value.SetActive(false);
                }
            }

            Finish();
        }
    }
}
