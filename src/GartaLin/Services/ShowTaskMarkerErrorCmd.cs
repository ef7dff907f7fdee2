/*
 * Command message carrying the task target for an error-marker request.
 */
using UnityEngine;

namespace GartaLin.Services
{
	public class ShowTaskMarkerErrorCmd {
		public ITaskTarget target;
	}
}
