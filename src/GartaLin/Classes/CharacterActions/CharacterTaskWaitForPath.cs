/*
 * Task that waits until a valid, unblocked path to the target exists, checking every half second.
 * Meanwhile, the character plays a greeting animation now and then.
 */
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.CharacterActions {
	public class CharacterTaskWaitForPath : BrainTask {

		float timeout;

		float checkTimeout = 0.5f;

		GameObject pathTarget;

		public CharacterTaskWaitForPath(GameObject pathTarget) {
			// The first path check happens only after 0.5 seconds have passed.
			timeout = checkTimeout;
			this.pathTarget = pathTarget;
		}

		float sumTime;

		public override bool Update ()
		{
			sumTime += Time.deltaTime;
			if(sumTime > 5)
			{
				// Subtracting 5 to 15 seconds means the next greeting comes after that many more
				// seconds. For example, 5.02 minus 12 gives about -7, which needs about 12 more
				// seconds.
				sumTime -= Random.Range(5f, 15f);
				Animator animator = character.GetComponent<Animator>();
				animator.SetTrigger("hello");
			}
			timeout -= Time.deltaTime;
			if (timeout < 0) {
				timeout = checkTimeout;
				var request = new PathAdvancedRequestEvent { from = character.gameObject, to = pathTarget, slot = 0 };
				character.Publish(request);
				if(request.result == null) {
					Debug.LogWarning("Null path result");
				}
				if(request.result != null && request.result.IsValid() && !request.result.IsBlocked()) {
					return true;
				}
			}
			return false;
		}

	}
}
