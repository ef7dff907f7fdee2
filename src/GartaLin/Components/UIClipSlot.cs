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
		
		public void ToggleVisible(bool flag)
		{
			this.gameObject.SetActive(flag);
		}

		public void ToggleEnabled(bool flag)
		{
			if(enabled == null || disabled == null){
				enabled = transform.Find("enabled").gameObject;
				disabled = transform.Find("disabled").gameObject;
			}
			if(enabled != null && disabled != null){
				enabled.SetActive(flag);
				disabled.SetActive(!flag);
			}
		}
	}
}
