/*
 * Fires the animator's "play" trigger at random intervals between minTime and maxTime, counting
 * down by frame time.
 */
using UnityEngine;

namespace GartaLin.Components
{
	public class UIAnimal : MonoBehaviour
	{
		private Animator _cachedAnimator;

		public float currentTime;

		public float minTime = 2f;

		public float maxTime = 5f;

		public void Awake()
		{
			_cachedAnimator = this.GetComponent<Animator>();
			ResetTime();
		}

		private void ResetTime()
		{
			this.currentTime = UnityEngine.Random.Range(this.minTime, this.maxTime);
		}

		public void Update()
		{
			// If the countdown is already at or below zero, for example when both limits are zero
			// or less, the timer stays stopped and the trigger never fires.
			if(this.currentTime > 0f)
			{
				this.currentTime -= Time.deltaTime;
				if(this.currentTime <= 0f)
				{
					ResetTime();
					this._cachedAnimator.SetTrigger("play");
				}
			}
		}
	}
}
