/*
 * Scripted character that acts once the kernel loads. It opens the doors, faces downward and
 * pushes a timed sequence onto its brain: wait, start the action animation, wait, Hit, wait, stop
 * the animation, walk to exitTarget, then close the doors and deactivate itself. Hit plays an
 * effect and a sound, levels down each ResourceRepairable among targets with a finish effect at
 * it, and shakes the main camera.
 */
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using GartaLin.Services.PersistentActions;
using UnityEngine;

namespace GartaLin.Classes
{
	class CharacterBreakAndRun : CharacterEntity
	{
		public GameObject exitTarget;
		public GameObject[] targets;
		public GameObject[] doors;
		public override void Awake()
		{
			base.Awake();
		}

		public void Hit()
		{
			PlayFXCmd cmd = new PlayFXCmd()
			{
				position = transform.position,
				fxName = "fx-barrier-big-hit"
			};
			Publish(cmd);

			SoundManager.GetInstance().PlaySound("explosion_3");

			// Null entries and targets without a ResourceRepairable are passed over.
			for (int i = 0; i < targets.Length; i++)
			{
				if (targets[i] != null)
				{
					ResourceRepairable repairable = targets[i].GetComponent<ResourceRepairable>();
					if (repairable != null)
					{
						repairable.LevelDown();

						cmd = new PlayFXCmd()
						{
							position = repairable.GetFXPosition(),
							fxName = "fx-barrier-big-fin"
						};
						Publish(cmd);
					}
				}
			}
			// ---------
			iTween.ShakePosition(Camera.main.gameObject, Vector3.one * 0.2f, 0.3f);

		}
		public override void KernelLoaded()
		{
			base.KernelLoaded();
			foreach(GameObject door in doors)
            {
				if (door != null)
				{
					// A zero fade time switches each door straight to Open. Non-null door entries
					// need an Animator.
					door.GetComponent<Animator>().CrossFadeInFixedTime("Open", 0f);
				}

			}
			mover.LookAt(transform.position + Vector3.down);
			// The three timeouts add up to 2.6 seconds (1.3 + 1.0 + 0.3) before the walk to
			// exitTarget.
			brain.PushTask(new CharacterTaskTimeout(1.3f));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				GetComponent<Animator>().SetBool("action", true);
			}));
			brain.PushTask(new CharacterTaskTimeout(1.0f));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				Hit();
			}));
			brain.PushTask(new CharacterTaskTimeout(0.3f));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				GetComponent<Animator>().SetBool("action", false);
			}));
			brain.PushTask(new CharacterTaskMoveTo(exitTarget, 0));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				foreach (GameObject door in doors)
				{
					if (door != null)
					{
						door.GetComponent<Animator>().CrossFadeInFixedTime("Close", 0f);
					}

				}
				gameObject.SetActive(false);
			}));
		}
	}
}
