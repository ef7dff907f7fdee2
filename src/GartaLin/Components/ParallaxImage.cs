/*
 * Stretches the image 20 units in total beyond its anchors on each axis and slides it with the
 * mouse, easing the offsets by deltaTime * 2 per frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GartaLin.Components
{
	/// <summary>
	/// Parallax image.
	/// </summary>
	public class ParallaxImage : Image
	{
		/// <summary>
		/// The scale distance.
		/// </summary>
		float scaleDistance = 20f;
		/// <summary>
		/// The speed.
		/// </summary>
		float speed = 2;

		/// <summary>
		/// Update this instance.
		/// </summary>
		public void Update()
		{
			float x = Mathf.Clamp01((Input.mousePosition.x) / Screen.width);
			float y = Mathf.Clamp01((Input.mousePosition.y) / Screen.height);
			// With the mouse at the left edge (x 0), offsetMin.x targets 0 and offsetMax.x targets
			// 20; at the right edge they target -20 and 0; at the centre, -10 and 10.
			float newX = Mathf.Lerp(-scaleDistance, 0, 1 - x);
			float newX2 = Mathf.Lerp(0, -scaleDistance, 1 - x);
			float newY = Mathf.Lerp(-scaleDistance, 0, 1 - y);
			float newY2 = Mathf.Lerp(0, -scaleDistance, 1 - y);
			rectTransform.offsetMin = Vector2.Lerp(new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y), new Vector2(newX, newY), Time.deltaTime * speed);
			rectTransform.offsetMax = Vector2.Lerp(new Vector2(rectTransform.offsetMax.x, rectTransform.offsetMax.y), new Vector2(-newX2, -newY2), Time.deltaTime * speed);
		}
	}
}
