/*
 * An enemy-derived NPC that advances its own level after each finished task, reloads config for
 * that level, and asks goals to refresh attention. Awake adds a CharacterEntity and keeps it
 * active and on the path after interaction.
 */
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes
{
	public class NPCCharacterEntity : BaseEnemy
	{
		private int level;

		public bool disableOnInteract = true;

	    public NPCCharacterEntity()
	    {
	        
	    }
	    
	    public override void Awake ()
		{
			base.Awake ();
			
			gameObject.AddComponent<CharacterEntity>();
			punchScaleOnClick = false;
			deactivateOnFinished = false;
			removeFromPathOnFinished = false;
		}

		public override void OnTaskFinished ()
		{
			base.OnTaskFinished ();

			if(this.disableOnInteract)
				Disable();

			level ++;
			LoadConfig();

			Publish(new GoalUpdateAttentionCmd());

		}

		public override string GetConfigKey (int overrideLevel = -1)
		{
			// With overrideLevel -1 and level 2 the key is the id followed by "__2".
			return this.id + "__" + (overrideLevel > -1 ? overrideLevel : level);
		}
	}
}
