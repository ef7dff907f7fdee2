/*
 * Character that waits for a path to interactionTarget, walks there, plays the action animation
 * for half a second and completes that target's task. It then walks its targets in order, with a
 * path wait before each.
 */
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UnityEngine;
namespace GartaLin.Classes
{
	class CharacterPathTakeAndFollower : CharacterEntity
	{
		//---
		public GameObject interactionTarget;
		public GameObject[] targets;
		public bool waitPathForZeroTarget = false;

		//----
		public override void Awake()
		{
			base.Awake();
		}

		//---
		public override void KernelLoaded()
		{
			base.KernelLoaded();

			brain.PushTask(new CharacterTaskWaitForPath(interactionTarget));
			// When enabled, setting off also waits on a path to targets[0]. An empty targets array
			// skips this wait.
			if(waitPathForZeroTarget && targets.Length > 0)
            {
				brain.PushTask(new CharacterTaskWaitForPath(targets[0]));
			}
			//---
			brain.PushTask(new CharacterTaskMoveTo(interactionTarget, 0));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				GetComponent<Animator>().SetBool("action", true);
			}));
			brain.PushTask(new CharacterTaskTimeout(0.5f));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				GetComponent<Animator>().SetBool("action", false);
			}));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				interactionTarget.GetComponent<ResourceMapEntity>().SimulateTaskComplete();
			}));
			//-----
			for (int i = 0; i < targets.Length; i++)
			{
				brain.PushTask(new CharacterTaskWaitForPath(targets[i]));
				brain.PushTask(new CharacterTaskMoveTo(targets[i], 0));
			}
		}
	}
}
