/*
 * Task that walks a carrying worker to the nearest reachable drop point and drops the bag there.
 * It finishes once nothing is carried.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace GartaLin.Classes.CharacterActions {
	public class CharacterReturnResourcesTask : BrainTask {

		public override bool Update ()
		{
			// When the mover has no target, either the worker has arrived or it was never sent, so
			// the bag is dropped in place.
			if (!character.mover.IsHaveTarget()) {
				(character as WorkerEntity).DropBag();
			}
			return !(character as WorkerEntity).IsCarryingAnything();
		}

		public override void Start ()
		{
			base.Start();
			if ((character as WorkerEntity).IsCarryingAnything()) {
				character.mover.MoveTo(GetReturnTarget());
			}
		}

		public GameObject GetReturnTarget ()
		{
			var candidates = new List<GameObject>();
			var storage = GameObject.FindObjectOfType<StorageBuilding>();
			// Storage is offered only once it has been built past level 0. Home is always a
			// candidate.
			if (storage != null && storage.level > 0) {
				candidates.Add(storage.gameObject);
			}
			candidates.Add((character as WorkerEntity).home.gameObject);
			return candidates.OrderBy(x=> {
				var request = new PathRequestEvent { from = character.gameObject, to = x };
				character.Publish(request);
				if(request.result != null && request.result.IsValid() && !request.result.IsBlocked())
				{
					return request.result.GetLength();
				}
				// An unreachable candidate ranks last. OrderBy is stable, so on a tie the storage
				// wins over home.
				return int.MaxValue;
			}).First();
		}

		public override void Stop ()
		{
			base.Stop();
		}

	}
}
