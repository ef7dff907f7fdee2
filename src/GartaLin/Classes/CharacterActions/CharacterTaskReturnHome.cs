/*
 * Task that walks a worker back to its home's entry point for its slot. On arrival, it hides the
 * worker inside the home if isNeedHideHome is set.
 */
using UnityEngine;

namespace GartaLin.Classes.CharacterActions {
	public class CharacterTaskReturnHome : BrainTask {

		public override bool Update ()
		{	
			var isFinished = !character.mover.IsHaveTarget();
			if (isFinished && (character as WorkerEntity).isNeedHideHome) {
				(character as WorkerEntity).EnterHome();
			}
			return isFinished;

		}

		public override void Start ()
		{
			base.Start();
			var source = character.transform.position;
			var slot = (character as WorkerEntity).homeSlot;
			var target = (character as WorkerEntity).home.GetEntryPoint(slot);
			// Only x and y are compared. A worker already within 0.15 units is not moved, and the
			// task then finishes on its first Update.
			if (((Vector2)source - (Vector2)target).magnitude > 0.15f) {
				character.mover.MoveTo((character as WorkerEntity).home.gameObject, slot);
			}
		}
		
		public override void Stop ()
		{
			base.Stop();
		}
	}
}
