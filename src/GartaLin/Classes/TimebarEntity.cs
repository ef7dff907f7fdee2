using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
	public class TimebarEntity : Entity {

		public ITaskTarget target;
		public Image fill;

		public override void OnPoolRelease ()
		{
			base.OnPoolRelease ();

			target = null;
		}

		public void UpdateProgress(float val)
		{
			val = Mathf.Clamp01(val);
			fill.fillAmount = val;
		}

		public override void OnPoolFetch ()
		{
			base.OnPoolFetch ();

			GetComponent<RectTransform>().localScale = Vector3.one * 0.5f;

			UpdateProgress (0f);
		}
	}
}
