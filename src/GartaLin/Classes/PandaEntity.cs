/*
 * A map resource that a worker carries to the scene's PandaHome. Its availability, outline and
 * task-push checks all depend on a path from the panda to the home. SetupTask queues the steps for
 * a worker to unlink, carry and deliver it. Between jobs it plays an idle animation at random
 * intervals.
 */
using UnityEngine;
using GartaLin.Classes.CharacterActions;

namespace GartaLin.Classes
{
	public class PandaEntity : ResourceMapEntity
	{
		private PandaHome home;

		public float idleMin = 10;
		public float idleMax = 25;

		private Timer timer;
		public override void Awake()
		{
			base.Awake();
			// Takes the first PandaHome found in the scene, or null if there is none;
			// IsWorkAvailable and OnTryPushTask treat null as no work.
			home = FindObjectOfType<PandaHome>();
			// The first idle trigger comes after a random delay between idleMin and idleMax
			// seconds, 10–25 with the defaults.
			timer = new Timer(Random.Range(idleMin, idleMax), -1);
		}

		public override bool IsWorkAvailable()
		{
			TaskService taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
			return base.IsWorkAvailable() && home != null;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			// Each tick draws a new delay, so idle animations are spaced irregularly.
			if (timer.Tick())
			{
				timer.Restart(Random.Range(idleMin, idleMax));
				GetComponent<Animator>().SetTrigger("idle");
			}
		}

		public override eAvailableStatus IsOutlineAvailable()
		{
			// The path check only refines a status other than UNAVAILABLE, so a base refusal
			// always stands.
			var result = base.IsOutlineAvailable();
			if(result != eAvailableStatus.UNAVAILABLE)
			{
				TaskService taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
				
				return taskService.GetPathAvailableStatus(gameObject, home.gameObject);

			}
			return result;
		}

		public override bool IsWorkAvailableForBot()
		{
			// The result is read right after Publish; a null, empty or blocked path makes the
			// panda unavailable to bots.
			var pathRequest = new PathRequestEvent() { from = gameObject, to = home.gameObject };

			Publish(pathRequest);

			return base.IsWorkAvailableForBot() && pathRequest.result != null && pathRequest.result.IsValid() && !pathRequest.result.IsBlocked();
		}

		public override bool CanTransiteToPending()
		{
			TaskService taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();

			var pathRequest = new PathRequestEvent() { from = gameObject, to = home.gameObject };

			Publish(pathRequest);


			var status = taskService.GetPathAvailableStatus(pathRequest.result);

			Debug.Log(status);

			// Only a PENDING path status allows the move to pending.
			return status == eAvailableStatus.PENDING;
		}

		public override eAvailableStatus OnTryPushTask()
		{
			if (home == null) return eAvailableStatus.UNAVAILABLE;

			TaskService taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();

			var pathRequest = new PathRequestEvent() { from = gameObject, to = home.gameObject };

			Publish(pathRequest);

			GartaLin.Classes.Path.Path path = pathRequest.result;

			var isValid = pathRequest.result != null && pathRequest.result.IsValid() && !pathRequest.result.IsBlocked();
			



			var status = taskService.GetPathAvailableStatus(path);

			// An unreachable home triggers feedback: a no-path hint with a red header and a
			// failure sound. If the path reports a blocker, the blocker also gets a punch-scale
			// effect, the path is shown as an error, and an arrow points at the blocker.
			if(status == eAvailableStatus.UNAVAILABLE)
			{
				Publish(new GartaLin.Services.ShowHintCmd()
				{
					target = GetComponent<GartaLin.Interfaces.IHintable>(),
					overrideHeader = TR._("game.message.nopath"),
					workerType = this.GetWorkerType(),
					showRequire = false,
					click = true,
					showDescription = false,
					showProduce = false,
					showWillProduce = false,
					headerColor = new Color(188.0f / 255.0f, 11.0f / 255.0f, 11.0f / 255.0f)
				});

				GartaLin.Services.SoundManager.GetInstance().PlaySound("impossible_task");

				GameObject blocker = path != null ? path.GetBlockerObject() : null;
				if (blocker != null)
				{
					iTween.PunchScale(blocker, iTween.Hash("amount", Vector3.one * 0.3f));
					Publish(new GartaLin.Services.ShowErrorPathCmd() { path = path });
					Publish(new GartaLin.Services.ShowArrowCmd() { target = blocker.GetComponent<GartaLin.Interfaces.IHintable>() });
				}

				return status;
			}

			return status;
		}

		public override void SetupTask(Brain brain)
		{
			PandaHome home = FindObjectOfType<PandaHome>();

			// The four tasks run in this order. First the panda is unlinked from path points. Then
			// the worker switches to its carrying state and the panda's sprites are hidden. Then
			// the worker walks to the home. Last comes delivery, which restores the worker's
			// normal moving state. Each lambda casts its argument to WorkerEntity.
			brain.PushTask(new GartaLin.Classes.CharacterActions.CharacterFunctionTask((x) =>
			{
				Publish(new PathRemoveObjectLinkCmd() { target = this.gameObject });
			}));

			brain.PushTask(new GartaLin.Classes.CharacterActions.CharacterFunctionTask((x) =>
			{
				(x as WorkerEntity).overrideMovingState = (int)WorkerEntity.eMovingState.PANDA;
				foreach (var spriteRenderer in spriteRenderers)
				{
					spriteRenderer.enabled = false;
				}
				(x as WorkerEntity).animator.SetFloat("is_panda", 1);
			}));

			brain.PushTask(new CharacterTaskMoveTo(home.gameObject));

			brain.PushTask(new GartaLin.Classes.CharacterActions.CharacterFunctionTask((x) =>
			{
				// Receive reveals the next panda figure at the home.
				home.Receive();
				(x as WorkerEntity).overrideMovingState = -1;			
				(x as WorkerEntity).animator.SetFloat("is_panda", 0);
			}));
		}

		public override void OnTaskStatus(Task.eTaskStatus taskStatus)
		{
			base.OnTaskStatus(taskStatus);
			if(taskStatus == Task.eTaskStatus.RUNNING)
			{
				
			}
		}
	}
}
