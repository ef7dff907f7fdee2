/*
 * Keeps an AspectRatioFitter at the screen's aspect ratio, clamped to the min–max range. It
 * recomputes only when the screen size changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
	public class UIAspectRatioRange : MonoBehaviour
	{
		private AspectRatioFitter fitter;

		private int cachedWidth;

		private int cachedHeight;

		public float min = 1.25f;

		public float max = 1.777f;

		public void Awake()
		{
			this.fitter = this.GetComponent<AspectRatioFitter>();
			if(this.fitter == null)
			{
				enabled = false;
			}
		}

		public void Update()
		{
			// The cached size starts at 0, so the first Update always applies a value.
			if(this.cachedWidth != Screen.width || this.cachedHeight != Screen.height)
			{
				this.cachedWidth = Screen.width;
				this.cachedHeight = Screen.height;
				// The float cast avoids integer division. 2560x1080 gives 2.37, clamped to 1.777,
				// while 1024x768 gives 1.333, which stays as it is.
				this.fitter.aspectRatio = Mathf.Clamp((float)this.cachedWidth / this.cachedHeight, this.min, this.max);
			}
		}
	}
}
