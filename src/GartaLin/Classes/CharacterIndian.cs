/*
 * Character that waits for a path to the scene's MainBuilding, walks there and deactivates itself.
 */
using GartaLin.Classes.CharacterActions;
using UniRx;
using UnityEngine;
namespace GartaLin.Classes
{
	public class CharacterIndian : CharacterEntity
	{
		public ResourceMapEntity triggerTarget;
		//----
		private MainBuilding mainBuilding;
		public override void Awake()
		{
			base.Awake();
			// Looked up in Awake because StartAction, which may run right below, uses it. A
			// MainBuilding must exist in the scene.
			mainBuilding = FindObjectOfType<MainBuilding>();
			// Without a trigger, it starts at once. Otherwise each EventTaskCompleted for the
			// trigger's GameObject starts it.
			if(triggerTarget!= null)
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
			brain.PushTask(new CharacterTaskWaitForPath(mainBuilding.gameObject));
			brain.PushTask(new CharacterTaskMoveTo(mainBuilding.gameObject, 0));
			brain.PushTask(new CharacterFunctionTask(x =>
			{
				gameObject.SetActive(false);
			}));
		}
	}
}
