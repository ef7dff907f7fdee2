/*
 * Character that walks its targets one leg at a time, each leg waiting for trigger to be inactive
 * and for a path.
 */
using GartaLin.Classes.CharacterActions;
using UnityEngine;
namespace GartaLin.Classes
{
	class CharacterPathRunaway : CharacterEntity
	{
		//---
		public GameObject[] targets;
		public GameObject trigger;

		//----
		public override void Awake()
		{
			base.Awake();
		}

		//---
		public override void KernelLoaded()
		{
			base.KernelLoaded();
			//---
			for (int i = 0; i < targets.Length; i++)
			{
				// Checked per leg, so reactivating trigger holds back later legs.
				brain.PushTask(new CharacterTaskWaitCondition(x => !trigger.activeSelf));
				brain.PushTask(new CharacterTaskWaitForPath(targets[i]));
				brain.PushTask(new CharacterTaskMoveTo(targets[i], 0));
			}
		}
	}
}
