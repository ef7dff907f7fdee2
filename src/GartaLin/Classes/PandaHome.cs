/*
 * Shows one hidden child per delivered panda: Awake hides all children, and each Receive reveals
 * the next; calls beyond the child count only raise the counter.
 */
using UnityEngine;

namespace GartaLin.Classes
{
	public class PandaHome : ResourceMapEntity
	{
		private int currentCount = 0;
		private Transform[] childs;
		public override void Awake()
		{
			base.Awake();
			childs = new Transform[transform.childCount];
			for (int i = 0; i < childs.Length; i++)
			{
				childs[i] = transform.GetChild(i);
				childs[i].gameObject.SetActive(false);
			}
		}

		public void Receive()
		{
			if(childs.Length > currentCount)
			{
				childs[currentCount].gameObject.SetActive(true);
			}
			currentCount++;
		}
	}
}
