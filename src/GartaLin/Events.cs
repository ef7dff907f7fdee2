/*
 * Task event messages: created, completed and cancelled events name the affected target, and a
 * worker-free event carries an isFree flag.
 */
using UnityEngine;
using uFrame.Kernel;
using uFrame.Attributes;
using uFrame.Kernel.Interfaces;

namespace GartaLin
{
	public class RequestTaskWorkerFreeEvent {
		public bool isFree;
	}

	public class EventTaskCompleted {
		public ITaskTarget target;
	}

	public class EventTaskCreated{
		public ITaskTarget target;
	}

	public class EventTaskCancelled {
		public ITaskTarget target;
	}
}
