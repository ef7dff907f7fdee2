/*
 * Base task for Brain: Start and Stop track a started flag, Update returns true when done, and the
 * owner is set by Brain.PushTask.
 */
using UnityEngine;
using GartaLin;

namespace GartaLin {
	public class BrainTask {

		protected CharacterEntity character;

		private bool isStarted;

		public void SetOwner(CharacterEntity entity)
		{
			character = entity;
		}

		public virtual void Start ()
		{
			isStarted = true;
		}

		public virtual void Stop ()
		{
			isStarted = false;
		}

		public virtual bool Update ()
		{
			return true;
		}

		public bool IsStarted ()
		{
			return isStarted;
		}

		public virtual void SendEvent (string ev)
		{}

	}
}
