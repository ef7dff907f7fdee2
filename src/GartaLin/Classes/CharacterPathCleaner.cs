/*
 * Character that acts after EventPathLoaded. It walks its targets and clears the path's blockers
 * on the way: for each obstacle it moves there, makes it the receiver of animator events, plays
 * the action animation for a time scaled by the obstacle's interact count, then marks the
 * obstacle's task complete.
 */
using System.Collections.Generic;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
	public class CharacterPathCleaner : CharacterEntity
	{
		public GameObject[] targets;
		//---
		private ITaskTarget currentTarget;
		public override void Awake()
		{
			base.Awake();
			this.OnEvent<EventPathLoaded>().Subscribe(x =>
			{
				OnPathLoaded();
			});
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
			// A path to every target is requested here, with this character as from, before any
			// movement.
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
								GetComponent<Animator>().SetBool("action", true);
							}));
							// Three seconds per interaction, so an interact count of 2 gives a
							// 6-second timeout. The count is read when the task is pushed.
							brain.PushTask(new CharacterTaskTimeout(target.GetInteractCount() * 3.0f));
							brain.PushTask(new CharacterFunctionTask(x =>
							{
								GetComponent<Animator>().SetBool("action", false);
							}));
							brain.PushTask(new CharacterFunctionTask(x =>
							{
								(target as ResourceMapEntity).SimulateTaskComplete();

							}));
						}
					}
				}
				// The move to the target is pushed even when no valid path was found.
				brain.PushTask(new CharacterTaskMoveTo(targets[i], 0));
			}
        }

        public override void KernelLoaded()
		{
			base.KernelLoaded();
		}
	}
}
