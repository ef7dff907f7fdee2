/*
 * Slider that invokes OnPointerUpCallback after the base release handling, so listeners can act
 * once when the handle is let go rather than on every value change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GartaLin.Components
{
	/// <summary>
	/// Sound slider.
	/// </summary>
	public class SoundSlider : Slider
	{
		/// <summary>
		/// The on pointer up callback.
		/// </summary>
		public UnityEvent OnPointerUpCallback;

		/// <summary>
		/// Raises the pointer up event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);

			if(OnPointerUpCallback != null)
			{
				OnPointerUpCallback.Invoke();
			}
		}
	}
}
