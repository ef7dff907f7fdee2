/*
 * Command message carrying the task target for a hide-marker request.
 */
using UnityEngine;

namespace GartaLin.Services
{
	public class HideTaskMarkerCmd {
		public ITaskTarget target;
	}
}
