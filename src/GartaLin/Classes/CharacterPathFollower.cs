/*
 * Character that, after the kernel loads, walks its targets in order with a path wait before each
 * move. Afterwards it optionally publishes a goal event and sends PATH_REACHED to an attached
 * PlayMakerFSM.
 */
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UnityEngine;
namespace GartaLin.Classes
{
	class CharacterPathFollower : CharacterEntity
	{
		//---
		public string questEventOnFinish;
		public GameObject[] targets;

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
				brain.PushTask(new CharacterTaskWaitForPath(targets[i]));
				brain.PushTask(new CharacterTaskMoveTo(targets[i], 0));
			}
			// A null or empty questEventOnFinish pushes no goal task.
			if (!string.IsNullOrEmpty(questEventOnFinish))
			{
				brain.PushTask(new CharacterFunctionTask(character =>
				{
					Publish(new GoalEventCmd()
					{
						ev = questEventOnFinish
					});
				}));
			}

            PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
            if (fsm != null)
            {
                brain.PushTask(new CharacterFunctionTask(character =>
                {
                    fsm.SendEvent("PATH_REACHED");
                }));
            }
        }
	}
}
