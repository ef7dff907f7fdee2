/*
 * Repairable entity that publishes BigFireStartEvent after the base finish handling.
 */
using GartaLin.Services;
using uFrame.UnityEngine;
namespace GartaLin.Classes {
	public class BigFireEntity : ResourceRepairable {
	
		public override void OnTaskFinished ()
		{
			base.OnTaskFinished();
			Publish(new BigFireStartEvent());
		}

	}
}
