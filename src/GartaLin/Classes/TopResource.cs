/*
 * Keeps a linked resource disabled until a task on this resource finishes, then enables it.
 */
using UnityEngine;

namespace GartaLin.Classes {
	public class TopResource : ResourceMapEntity {

		public ResourceMapEntity lockEntity;

		public override void Awake ()
		{
			base.Awake ();
			lockEntity.isEnabled = false;
		}

		public override void OnTaskFinished ()
		{
			base.OnTaskFinished ();
			lockEntity.isEnabled = true;
		}
	}
}
