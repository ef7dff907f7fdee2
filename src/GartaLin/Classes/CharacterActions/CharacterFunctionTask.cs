/*
 * Task that calls its delegate once, on its first Update, and then finishes.
 */
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.CharacterActions {
	public class CharacterFunctionTask : BrainTask {

		public delegate void FunctionTask (CharacterEntity character);

		FunctionTask task;

		public CharacterFunctionTask(FunctionTask task) {
			this.task = task;
		}

		public override bool Update ()
		{
			task(character);

			return true;
		}

	}
}
