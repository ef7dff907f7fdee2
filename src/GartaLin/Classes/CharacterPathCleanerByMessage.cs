/*
 * Path cleaner in which work on each blocker lasts until Skip instead of a timeout. An
 * EventTaskCreated for any skipTriggers entry calls Skip, and a PauseEvent freezes or resumes the
 * animator. After EventPathLoaded, each blocker gets: move, action on, wait for Skip, reset and
 * action off, then SimulateTaskComplete.
 */
using System.Collections.Generic;
using GartaLin.Classes.CharacterActions;
using UniRx;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
	public class CharacterPathCleanerByMessage : CharacterEntity
	{
		public GameObject[] skipTriggers;
		public GameObject[] targets;
		private ITaskTarget currentTarget;
		/// <summary>
		/// Reset to true only after a wait passes. A Skip that arrives before the character reaches
		/// an obstacle therefore lets that wait pass at once.
		/// </summary>
		bool isWaiting = true;
		public override void Awake()
		{
			base.Awake();
			// Fetched once. Without an Animator, pause events change nothing.
			var animator = GetComponent<Animator>();

			this.OnEvent<PauseEvent>().Subscribe(x =>
			{
				if (animator != null)
				{
					if (x.isPaused)
					{
						animator.speed = 0.0f;
					}
					else
					{
						animator.speed = 1.0f;
					}
				}
			});

			this.OnEvent<EventPathLoaded>().Subscribe(x =>
			{
				OnPathLoaded();
			});

			if (skipTriggers != null && skipTriggers.Length > 0)
			{
				for (int i = 0; i < skipTriggers.Length; i++)
				{
					// Copied to a local so each subscription compares against its own trigger
					// rather than the shared loop index.
					var skipTrigger = skipTriggers[i];
					this.OnEvent<EventTaskCreated>().Where(x => x.target.GetGameObject() == skipTrigger).Subscribe(x =>
					{
						Skip();
					});
				}
			}
		}
		//---
		public override void OnAnimatorEvent(string ev)
		{
			base.OnAnimatorEvent(ev);
			if (currentTarget != null)
			{
				currentTarget.OnWorkerAnimatorEvent(ev);
			}
		}

		public void OnPathLoaded()
		{
			for (int i = 0; i < targets.Length; i++)
			{
				var request = new PathRequestEvent()
				{
					from = gameObject,
					to = targets[i]
				};
				Publish(request);
				if (request.result != null && request.result.IsValid())
				{
					List<GameObject> objectsList = request.result.GetAllBlockerObjects();
					for (int j = 0; j < objectsList.Count; j++)
					{
						GameObject obstacle = objectsList[j];
						if (obstacle != null)
						{
							var target = obstacle.GetComponent<ITaskTarget>();
							brain.PushTask(new CharacterTaskMoveTo(obstacle, 0));
							brain.PushTask(new CharacterFunctionTask(x =>
							{
								currentTarget = target;
							}));
							brain.PushTask(new CharacterFunctionTask(x =>
							{
								this.GetComponent<Animator>().SetBool("action", true);

							}));
							brain.PushTask(new CharacterTaskWaitCondition(x =>
							{
								return !isWaiting;
							}));
							brain.PushTask(new CharacterFunctionTask(x =>
							{
								isWaiting = true;
								this.GetComponent<Animator>().SetBool("action", false);
							}));
							brain.PushTask(new CharacterFunctionTask(x =>
							{
								(target as ResourceMapEntity).SimulateTaskComplete();

							}));
						}
					}
				}
				brain.PushTask(new CharacterTaskMoveTo(targets[i], 0));
			}
		}

		public void Skip()
		{
			isWaiting = false;
		}

		public override void KernelLoaded()
		{
			base.KernelLoaded();
		}
	}
}
