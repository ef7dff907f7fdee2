/*
 * Clickable medal for one spell slot that shows a delayed, fading hint on hover. A press publishes
 * UISpellSlotClickedEvent with the slot index for UISpellPanel to act on. SetState records the
 * slot's state and plays an effect whenever the slot becomes available.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GartaLin.Services;
using uFrame.Kernel;
namespace GartaLin.Components
{
    public class UISpellSlot : Entity, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum eState
        {
            UNAVAILABLE,
            AVAILABLE,
            RUNNING
        }

        public int slotIdx;

        [HideInInspector]
        public eSpellType spellType;
        public eState state;
        public CanvasGroup hintGroup;
        public Text hintText;
        public Transform hintTransform;

        public void Awake()
        {
            // Requires a child named "hint" holding a CanvasGroup and a Text; the hint starts
            // invisible.
            hintTransform = transform.Find("hint");
            hintText =  hintTransform.GetComponentInChildren<Text>();
            hintGroup = hintTransform.GetComponent<CanvasGroup>();
            hintGroup.alpha = 0;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Clicks made before the kernel has loaded are dropped.
            if (uFrameKernel.IsKernelLoaded) uFrameKernel.Instance.Publish(new UISpellSlotClickedEvent() { slotIdx = slotIdx });
        }
        public Image active;
        public Image inactive;

        public void SetState( eState state )
        {
            // The effect plays only on a transition into AVAILABLE, not when AVAILABLE is set
            // again.
            if( this.state != state && state == eState.AVAILABLE )
                uFrameKernel.Instance.Publish( new PlayFXCmd() { fxName = "fx-booster_object", position = active.transform.position } );
            this.state = state;
        }

        public void HideHint ()
        {
            // Stops a pending _ShowHint so a hint cannot fade in after the pointer has left.
            StopAllCoroutines();
            hintGroup.alpha = 0;

        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            StartCoroutine(_ShowHint());
        }

        /// <summary>
        /// The text is localized from "spell.&lt;type&gt;" right away. After one second the alpha
        /// rises by twice the frame time, so the fade takes about half a second.
        /// </summary>
        public IEnumerator _ShowHint ()
        {
            hintText.text = TR._(string.Format("spell.{0}",spellType.ToString().ToLower()));
            yield return new WaitForSeconds(1);

            float t = 0.0f;

            while (t < 1f)
            {
                t += Time.deltaTime * 2f;
                hintGroup.alpha = t;
                yield return null;
            }

            // Snaps the alpha to exactly 1, since the last step can overshoot.
            hintGroup.alpha  = 1;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HideHint();
        }
    }
}
