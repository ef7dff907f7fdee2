/*
 * Character that waits for a path to target, walks there and then raises its action animator flag.
 * It starts in Awake when triggerTarget is unset. Otherwise every EventTaskCompleted on the
 * trigger's GameObject pushes the sequence again.
 */
using GartaLin.Classes.CharacterActions;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
	public class CharacterDeer : CharacterEntity
	{
		public ResourceMapEntity triggerTarget;
		public GameObject target;
		public override void Awake()
		{
			base.Awake();
			if (triggerTarget != null)
			{
				this.OnEvent<EventTaskCompleted>().Where(x => x.target.GetGameObject() == triggerTarget.GetGameObject()).Subscribe(x => StartAction());
			}
			else
			{
				StartAction();
			}
		}

        public virtual void StartAction()
        {
			brain.PushTask(new CharacterTaskWaitForPath(target));
			brain.PushTask(new CharacterTaskMoveTo(target, 0));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				this.gameObject.GetComponent<Animator>().SetBool("action", true);
			}));
		}
	}
}
