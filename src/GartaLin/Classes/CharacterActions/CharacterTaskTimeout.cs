/*
 * Task that waits the given number of seconds of frame time and then finishes.
 */
using UnityEngine;

namespace GartaLin.Classes.CharacterActions {
	public class CharacterTaskTimeout : BrainTask {

		private float timeout;

		public CharacterTaskTimeout(float timeout)
		{
			this.timeout = timeout;
		}

		public override bool Update ()
		{
			timeout -= Time.deltaTime;
			return timeout <= 0;
		}

	}
}
