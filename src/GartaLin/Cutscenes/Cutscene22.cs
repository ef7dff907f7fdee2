/*
 * Cutscene that walks the main hero and TMERIC to the deer sledge, then hides them and sends the
 * sledge walking off to the right. Player input is blocked by a "cutscene" input context from the
 * start until the heroes are hidden.
 */
using System.Collections;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using GartaLin.Components;
using uFrame.Kernel;
using uFrame.IOC;

namespace GartaLin.Cutscenes
{
	public class Cutscene22 : Cutscene
	{
        public GameObject deerSledge;
        public GameObject deactivateTarget;
		
		private void Awake()
		{
			// The sledge stays hidden until the heroes have reached it.
			this.deerSledge.gameObject.SetActive(false);
		}
		
		public override IEnumerator RunSceneFinal()
		{
            yield return new WaitForSeconds( 0.1f );
            uFrameKernel.Container.Resolve<InputService>().Push( "cutscene" );
            WorkerManager workerManager	= uFrameKernel.Container.Resolve< WorkerManager >();
			var workers = workerManager.GetAllWorkers();
			int slotIdx = 0;
			foreach (var worker in workers)
			{
				// slotIdx grows only for matching workers, so each walker gets its own target slot
				// in the order the manager lists them.
				if (worker.workerType == WorkerEntity.eWorkerType.MAINHERO || worker.workerType == WorkerEntity.eWorkerType.TMERIC)
				{
					worker.ResetBrain();
					worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
					worker.brain.PushTask(new Classes.CharacterActions.CharacterTaskMoveTo(this.deerSledge, slotIdx++));
				}
			}

			// Gives the move tasks a second to start before polling, so an empty task list is not
			// mistaken for arrival.
			yield return new WaitForSeconds(1f);

			bool isFinished = false;
			// Polls every 0.2 seconds until no hero or TMERIC has a current task.
			while (!isFinished)
			{
				isFinished = true;
				foreach (var worker in workers)
				{
					if (worker.workerType == WorkerEntity.eWorkerType.MAINHERO || worker.workerType == WorkerEntity.eWorkerType.TMERIC)
					{
						if (worker.brain.GetCurrentTask() != null)
						{
							isFinished = false;
							break;
						}
					}
				}
				yield return new WaitForSeconds(0.2f);
			}
			foreach (var worker in workers)
			{
				if (worker.workerType == WorkerEntity.eWorkerType.MAINHERO || worker.workerType == WorkerEntity.eWorkerType.TMERIC)
				{
					worker.Hide();
				}
			}

			yield return null;

            uFrameKernel.Container.Resolve<InputService>().Pop();
            if (this.deactivateTarget != null) deactivateTarget.SetActive(false);
            this.deerSledge.gameObject.SetActive(true);
            this.deerSledge.GetComponent<Animator>().Play("Walk");
            // Moves the sledge 15 units right over 10 seconds at constant speed.
            iTween.MoveAdd(this.deerSledge, iTween.Hash("amount", Vector3.right * 15, "time", 10f, "easetype", "linear"));
            // The cutscene ends after 3 seconds while the sledge keeps moving.
            yield return new WaitForSeconds(3.0f);
		}
	}
}
