/*
 * A pooled UI bar that shows a progress value as an Image fill. Fetching it from the pool resets
 * it to half scale and empty, and releasing it drops its target reference.
 */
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

		public void UpdateProgress(float progress)
		{
			progress = Mathf.Clamp01(progress);
			fill.fillAmount = progress;
		}

		public override void OnPoolFetch ()
		{
			base.OnPoolFetch ();

			GetComponent<RectTransform>().localScale = Vector3.one * 0.5f;

			UpdateProgress (0f);
		}
	}
}
