/*
 * Task that finishes when TaskService reports that everyone on the worker's current task target is
 * waiting or running.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Services;

namespace GartaLin.Classes.CharacterActions {
	public class CharacterWaitOthersTask : BrainTask {

		private TaskService taskService;

		public CharacterWaitOthersTask() {
			// The service is resolved when the task is constructed, so the kernel container must
			// be ready by then.
			taskService = uFrameKernel.Container.Resolve<TaskService>();
		}

		
		public override bool Update ()
		{
			return taskService.IsAllWaitingOrRunning((character as WorkerEntity).GetCurrentTask().target);
		}

	}
}
