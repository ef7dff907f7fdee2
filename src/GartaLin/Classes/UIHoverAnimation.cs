/*
 * Sets the Animator bool "show" while the pointer is over this UI element: true on enter and false
 * on exit, through the EventSystem pointer handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GartaLin.Classes {
	public class UIHoverAnimation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

		private Animator animator;

		void Awake()
		{
			animator = GetComponent<Animator>();
		}

		public void OnPointerEnter (PointerEventData eventData)
		{
			animator.SetBool ("show", true);
		}

		public void OnPointerExit (PointerEventData eventData)
		{
			animator.SetBool ("show", false);
		}
	}
}
