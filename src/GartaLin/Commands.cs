/*
 * Command objects that each carry a task target; request and push commands also hold a result
 * field.
 */
using UnityEngine;
using uFrame.Kernel;
using uFrame.Attributes;
using uFrame.Kernel.Interfaces;

namespace GartaLin
{
	public class RequestTaskCmd {
		public ITaskTarget taskTarget;
		public Task result;
	}

	public class PushTaskCmd {
		public ITaskTarget taskTarget;
		public bool result;
	}

	public class CancelTaskCmd {
		public ITaskTarget taskTarget;
	}
}
