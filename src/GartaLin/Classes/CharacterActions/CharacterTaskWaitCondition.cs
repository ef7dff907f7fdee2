/*
 * Task that stays active until its predicate returns true for the character, checking once per
 * Update.
 */
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.CharacterActions {
	public class CharacterTaskWaitCondition : BrainTask {

		public delegate bool ConditionTask (CharacterEntity character);

		ConditionTask task;

		public CharacterTaskWaitCondition(ConditionTask task) {
			this.task = task;
		}

		public override bool Update ()
		{
			return task(character);
		}

	}
}
