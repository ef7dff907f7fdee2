/*
 * Task that sends the character's mover toward a target and entry slot. It finishes once the mover
 * no longer has a target.
 */
using UnityEngine;
using GartaLin;

namespace GartaLin.Classes.CharacterActions {
	public class CharacterTaskMoveTo : BrainTask {

		private GameObject target;

		private int slotIdx;

		public CharacterTaskMoveTo(GameObject target, int slotIdx = 0)
		{
			this.target = target;
			this.slotIdx = slotIdx;
		}

		public override void Start()
		{
			base.Start();
			character.mover.MoveTo(target, slotIdx);
		}

		public override bool Update ()
		{
			// Checking the mover's target rather than the distance means a move the mover gives up
			// on also ends the task.
			return !character.mover.IsHaveTarget();
		}

	}

}
