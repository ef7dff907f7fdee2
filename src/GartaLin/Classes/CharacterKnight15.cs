/*
 * Character that starts after EventPathLoaded with a scripted strike that hides its cap. It then
 * clears the way to each target in turn: for every blocker on the path it walks to the obstacle,
 * plays the action animation until Skip is called, marks the obstacle's task complete and moves
 * on. While an obstacle is current, animator events are forwarded to it.
 */
using System.Collections.Generic;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
	public class CharacterKnight15 : CharacterEntity
	{
		public GameObject[] targets;
		//---------
		public GameObject cap;
		//---
		private ITaskTarget currentTarget;
		/// <summary>
		/// Gate for the wait condition. A task sets it back to true on arrival at each obstacle,
		/// and only Skip sets it false, so a Skip before arrival is discarded.
		/// </summary>
		bool isWaiting = true;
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

		public void Hit()
		{
			SoundManager.GetInstance().PlaySound("explosion_3");
			PlayFXCmd cmd = new PlayFXCmd()
			{
				position = cap.transform.position,
				fxName = "fx-barrier-big-hit"
			};
			Publish(cmd);
			// The cap stays hidden, because nothing in this class reactivates it.
			cap.gameObject.SetActive(false);
			iTween.ShakePosition(Camera.main.gameObject, Vector3.one * 0.2f, 0.3f);
		}

		public void OnPathLoaded()
		{
			mover.LookAt(transform.position + Vector3.down);
			brain.PushTask(new CharacterTaskTimeout(0.8f));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				GetComponent<Animator>().SetBool("action", true);
			}));
			brain.PushTask(new CharacterTaskTimeout(1.0f));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				Hit();
			}));
			brain.PushTask(new CharacterTaskTimeout(0.3f));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				GetComponent<Animator>().SetBool("action", false);
			}));

			// All path requests use this character as from and are issued now, while tasks are
			// pushed, before any movement.
			for (int i = 0; i < targets.Length; i++)
			{
				var request = new PathRequestEvent()
				{
					from = gameObject,
					to = targets[i]
				};
				Publish(request);
				// A missing or invalid path pushes no blocker tasks, but the move to targets[i] is
				// still pushed.
				if (request.result != null && request.result.IsValid())
				{
					List<GameObject> objectsList = request.result.GetAllBlockerObjects();
					for (int j = 0; j < objectsList.Count; j++)
					{
						GameObject obstacle = objectsList[j];
						if (obstacle != null)
						{
							// Declared inside the loop so each closure keeps its own obstacle's
							// target.
							var target = obstacle.GetComponent<ITaskTarget>();
							brain.PushTask(new CharacterTaskMoveTo(obstacle, 0));
							brain.PushTask(new CharacterFunctionTask(x =>
							{
								isWaiting = true;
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
