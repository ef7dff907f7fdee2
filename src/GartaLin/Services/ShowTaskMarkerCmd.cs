/*
 * Command message carrying a task target, with isNormal true unless set otherwise.
 */
using UnityEngine;

namespace GartaLin.Services
{
	public class ShowTaskMarkerCmd {
		public ITaskTarget target;
		public bool isNormal = true;
	}
}
