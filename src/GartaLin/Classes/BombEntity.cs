/*
 * Bomb with a countdown, read from restoretime, that runs only at level 0 while no worker task
 * holds it. When the countdown ends, the bomb moves to its level-1 state and plays an explosion. A
 * looping timer sound starts in Awake, and the time bar is driven through published commands.
 * KernelLoaded must come before SetState, because it builds the state array from the children.
 */
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;
using uFrame.UnityEngine;
using UniRx;
using GartaLin.Components;

namespace GartaLin.Classes {
	public class BombEntity : ResourceMapEntity {

		public int level = 0;

		public string fxRestore;

		float timeout;
		float maxTimeout;

		bool isPaused;

		private AudioPoolable bombSound;

		protected Transform[] stateTransforms;

		public override void Awake()
		{
			base.Awake();
			deactivateOnFinished = true;
			// The ticking loop starts as soon as the bomb wakes. Pause, finish, explosion and
			// destroy all refer to this instance.
			bombSound = SoundManager.GetInstance().PlaySound("bomb_timer_1", true);
		}

		public override void KernelLoaded()
		{
			base.KernelLoaded();
			InitializeStates();
			OnLevelInitialize();
			Publish(new ShowTimeBarCmd{target = this});
			UpdateSimpleBar();
		}

		public virtual void OnLevelInitialize ()
		{
			SetState(level);
		}

		public virtual void SetState (int idx)
		{
			for (int i = 0; i < stateTransforms.Length; i++) {
				stateTransforms[i].gameObject.SetActive(i == idx);
			}
		}

		public virtual void InitializeStates ()
		{
			List<Transform> list = new List<Transform>();
			for (int i = 0; i < transform.childCount; i++) {
				var child = transform.GetChild(i);
				list.Add(child);
				list[i].gameObject.SetActive(false);	
			}
			stateTransforms = list.ToArray();
		}

		public void ResetConfig ()
		{
			_config = null;
		}

		public virtual void OnLevelIncrease ()
		{
			SetState(level);
		}

		public virtual void LevelUp ()
		{
			level++;
			OnLevelIncrease();
			ResetConfig();
			LoadConfig();
		}

		public override void LoadConfig ()
		{
			base.LoadConfig();
			// maxTimeout keeps the full duration, so the bar progress can be derived from it.
			timeout = config.GetInt("restoretime", 0);
			maxTimeout = timeout;
		}

		public override void OnUpdate ()
		{
			base.OnUpdate();
			// Counts down only at level 0. After LevelUp the level is 1, so the explosion happens
			// once.
			if (!isPaused && level == 0 && timeout > 0) {
				timeout -= Time.deltaTime;
				if (timeout <= 0) {
					if (bombSound != null) {
						bombSound.Stop();
					}
					Publish(new HideTimeBarCmd{target = this});
					LevelUp();
					SoundManager.GetInstance().PlaySound("explosion_3");
					if (!string.IsNullOrEmpty(fxRestore)) {
						Publish(new PlayFXCmd{ fxName = fxRestore, position = GetFXPosition(), owner = this });
					}
					CheckInputEnter();
				}else {
					UpdateSimpleBar();
				}
			}

		}

		public override string GetConfigKey (int overrideLevel = -1)
		{
			// A negative overrideLevel means the current level. For example, "bomb__0" is used
			// before the explosion and "bomb__1" after it.
			return id + "__" + (overrideLevel < 0 ? level: overrideLevel);
		}

		void UpdateSimpleBar ()
		{
			// Progress is the fraction left. For example, restoretime 30 with 12 seconds elapsed
			// gives 18 / 30 = 0.6.
			Publish(new UpdateTimebarProgressCmd{ target = this, progress = timeout / maxTimeout });
		}

		public override void OnTaskStatus (Task.eTaskStatus taskStatus)
		{
			base.OnTaskStatus(taskStatus);
			if (level == 0) {
				// While a worker is assigned, the bar is hidden and the countdown and sound pause.
				// Cancelling the task shows the bar again and resumes both.
				if (taskStatus == Task.eTaskStatus.PENDING || taskStatus == Task.eTaskStatus.WAITING) {
					Publish(new HideTimeBarCmd{target = this});
				}else if (taskStatus == Task.eTaskStatus.CANCELLED) {
					Publish(new ShowTimeBarCmd{target = this});
					UpdateSimpleBar();
				}
				if (taskStatus != Task.eTaskStatus.CANCELLED) {
					if (bombSound != null) {
						bombSound.Pause();
					}
					Pause(true);
				}else {
					if (bombSound != null) {
						bombSound.Continue();
					}
					Pause(false);
				}
			}
		}

		public void Pause (bool paused)
		{
			isPaused = paused;
		}

		public override void OnTaskFinished ()
		{
			base.OnTaskFinished();
			if (level == 0) {
				Publish(new AchievementCounterEvent {
					ev = "BOMB_REMOVED"
				});
			}
			if (bombSound != null) {
				bombSound.Stop();
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy();
			if (bombSound != null) {
				bombSound.Stop();
			}
		}
	}
}
