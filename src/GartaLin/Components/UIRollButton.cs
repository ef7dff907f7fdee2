/*
 * Extends the UI Button so it records whether a pointer is currently held down on it. isPressed is
 * true from pointer down until pointer up. Code can read it each frame to act while the button is
 * held.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace GartaLin.Components
{
    public class UIRollButton : Button
    {
        public bool isPressed = false;

        public override void OnPointerDown(PointerEventData eventData)
        {
            // The base handler runs first, so the button's normal press visuals still happen.
            base.OnPointerDown(eventData);
            isPressed = true;
        }

		public override void OnPointerUp(PointerEventData eventData)
		{
            base.OnPointerUp(eventData);
            isPressed = false;
        }
	}

}
