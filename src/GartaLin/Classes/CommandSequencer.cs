/*
 * FIFO runner: each Update ticks only the front action and dequeues it once it returns true, so
 * actions run one at a time in push order. An empty queue does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace GartaLin.Classes
{
	public class CommandSequencerAction
	{
		// return true for completed command.
		public virtual bool Update()
        {
			// The base action completes on its first Update.
			return true;
        }
	}

	public class CommandSequencer
	{
		Queue<CommandSequencerAction> commandQueue = new Queue<CommandSequencerAction>();
		public CommandSequencer()
		{
		}

		public void PushCmd(CommandSequencerAction cmd)
        {
			commandQueue.Enqueue(cmd);
        }

		public void Update()
		{
			if(commandQueue.Count > 0)
            {
				var act = commandQueue.Peek();
				if(act.Update())
                {
					commandQueue.Dequeue();
                }
            }
		}
	}
}
