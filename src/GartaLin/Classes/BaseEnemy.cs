/*
 * Enemy map object that plays a random idle animation at random intervals. While its task is
 * running, it also plays a random action sound every 0.6 seconds. The interval bounds come from
 * the global settings section, and each interval is redrawn after every idle.
 */
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes {
	public class BaseEnemy : ResourceMapEntity {
		
		/// <summary>
		/// Stays 0 until LoadConfig calls ResetIdleTimeout, so idles never fire before config is
		/// loaded.
		/// </summary>
		private float idleTimeout;
		private float idleTimeoutMin;
		private float idleTimeoutMax;

		private float actionSoundTimeout = 0;

		protected Animator animator;

		public string[] onActionSounds;

		public int idleCount = 2;
		public bool isNeedSword;

		public override void Awake()
		{
			base.Awake();
			animator = GetComponent<Animator>();
		}

		public override void LoadConfig ()
		{
			base.LoadConfig();
			idleTimeoutMin = ConfigDatabase.instance.GetSection("globalsettings","global").GetFloat("enemy.idletimeoutmin", 5);
			idleTimeoutMax = ConfigDatabase.instance.GetSection("globalsettings","global").GetFloat("enemy.idletimeoutmax", 15);
			ResetIdleTimeout();
		}

		public void ResetIdleTimeout ()
		{
			idleTimeout = Random.Range(idleTimeoutMin, idleTimeoutMax);
		}

		public override void Update()
		{
			base.Update();

			if (idleTimeout > 0) {
				idleTimeout -= Time.deltaTime;
				if (idleTimeout <= 0) {
					ResetIdleTimeout();
					RunIdle();
				}
			}
			if (currentStatus == Task.eTaskStatus.RUNNING) {
				actionSoundTimeout -= Time.deltaTime;
				if (actionSoundTimeout < 0) {
					// With a frame time of 0.016, about 38 frames pass between sounds.
					actionSoundTimeout = 0.6f;
					if (onActionSounds != null && onActionSounds.Length > 0) {
						var sound = onActionSounds[Random.Range(0, onActionSounds.Length)];
						SoundManager.GetInstance().PlaySound(transform.position, sound);
					}
				}
			}
		}

		private Task.eTaskStatus currentStatus;

		public override void OnTaskStatus (Task.eTaskStatus taskStatus)
		{
			base.OnTaskStatus(taskStatus);
			currentStatus = taskStatus;
		}

		public void RunIdle ()
		{
			if (idleCount > 0 && animator != null) {
				// The int overload of Range excludes its upper bound, so idleCount 2 picks index 0
				// or 1.
				animator.SetFloat("idle_idx", Random.Range(0, idleCount));
				animator.SetTrigger("idle");
			}
		}


	}
}
