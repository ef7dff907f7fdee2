/*
 * Slot that shows either its "enabled" or its "disabled" child object, and can hide itself
 * entirely.
 */
using UnityEngine;

namespace GartaLin.Components
{
	public class UIClipSlot : MonoBehaviour
	{
		private GameObject enabled;
		
		private GameObject disabled;
		
		public void Awake()
		{
			enabled = transform.Find("enabled").gameObject;
			disabled = transform.Find("disabled").gameObject;
		}
		
		public void ToggleVisible(bool visible)
		{
			this.gameObject.SetActive(visible);
		}

		public void ToggleEnabled(bool isEnabled)
		{
			// The children are looked up again if this is called before Awake has cached them.
			if(enabled == null || disabled == null){
				enabled = transform.Find("enabled").gameObject;
				disabled = transform.Find("disabled").gameObject;
			}
			if(enabled != null && disabled != null){
				// The two children are always set to opposite states, so exactly one of them is
				// visible.
				enabled.SetActive(isEnabled);
				disabled.SetActive(!isEnabled);
			}
		}
	}
}
