/*
 * A pulsing hint marker for a hintable target that shows one of nine sprites, chosen by the
 * target's hint size and its outline availability. SetTarget must be called first. It picks the
 * sprite, mirrors the marker to face the same way as the target, and records the base scale that
 * Update oscillates around.
 */
using UnityEngine;

namespace GartaLin.Classes
{
	public class OutlineHintEntity : Entity
	{
		public GartaLin.Services.IOutlineHintable target;

		public Sprite smallNormal;
		public Sprite smallOrder;
		public Sprite smallUnavailable;

		public Sprite mediumNormal;
		public Sprite mediumOrder;
		public Sprite mediumUnavailable;
		
		public Sprite bigNormal;
		public Sprite bigOrder;
		public Sprite bigUnavailable;

		private float originalScale;
		public SpriteRenderer spriteRenderer;
		/// <summary>
		/// Pulse amplitude in scale units and angular speed; with speed 5, one full pulse lasts
		/// about 1.26 seconds.
		/// </summary>
		private float scaleAmount = 0.05f;
		private float speed = 5;

		public override void Awake()
		{
			base.Awake();

			spriteRenderer = GetComponent<SpriteRenderer>();
		}

		public void SetTarget(GartaLin.Services.IOutlineHintable target)
		{
			this.target = target;
			UpdateSprite();
			Vector3 scale = transform.localScale;
			// The target must be a MonoBehaviour. The marker copies the sign of the target's X
			// scale, so a flipped target gets a flipped marker.
			scale.x = Mathf.Abs(scale.x) * Mathf.Sign((target as MonoBehaviour).transform.localScale.x);
			transform.localScale = scale;
			originalScale = transform.localScale.x;
		}

		public override void Update()
		{
			base.Update();
			// Uses real time, so the pulse continues while Time.timeScale is 0. X keeps the sign
			// set in SetTarget, while Y and Z are forced positive.
			Vector3 newScale = (originalScale + Mathf.Sin(Time.realtimeSinceStartup * speed) * scaleAmount) * Vector3.one;
			newScale.y = Mathf.Abs(newScale.y);
			newScale.z = Mathf.Abs(newScale.z);
			transform.localScale = newScale;
		}

		public void UpdateSprite()
		{
			var status = target.IsOutlineAvailable();

			// PENDING uses the normal sprite, and UNAVAILABLE or any other status uses the
			// unavailable one. A hint type outside the three cases leaves the sprite unchanged.
			switch (target.GetHintType())
			{
				case GartaLin.Services.eHintType.SMALL:
					switch (status)
					{
						case eAvailableStatus.ORDER:
							spriteRenderer.sprite = smallOrder;
							break;
						case eAvailableStatus.PENDING:
							spriteRenderer.sprite = smallNormal;
							break;
						case eAvailableStatus.UNAVAILABLE:
						default:
							spriteRenderer.sprite = smallUnavailable;
							break;
					}
					break;
				case GartaLin.Services.eHintType.MEDIUM:
					switch (status)
					{
						case eAvailableStatus.ORDER:
							spriteRenderer.sprite = mediumOrder;
							break;
						case eAvailableStatus.PENDING:
							spriteRenderer.sprite = mediumNormal;
							break;
						case eAvailableStatus.UNAVAILABLE:
						default:
							spriteRenderer.sprite = mediumUnavailable;
							break;
					}
					break;
				case GartaLin.Services.eHintType.BIG:
					switch (status)
					{
						case eAvailableStatus.ORDER:
							spriteRenderer.sprite = bigOrder;
							break;
						case eAvailableStatus.PENDING:
							spriteRenderer.sprite = bigNormal;
							break;
						case eAvailableStatus.UNAVAILABLE:
						default:
							spriteRenderer.sprite = bigUnavailable;
							break;
					}
					break;
			}
		}
	}
}
