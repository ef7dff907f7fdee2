/*
 * Runs a character's queued tasks one at a time, oldest first. PushTask binds each task to the
 * character before queueing it. Update starts the task at the head of the queue and removes it
 * once it reports completion. Events reach only the head task.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GartaLin;

namespace GartaLin {

	public class Brain {

		protected CharacterEntity character;

		protected Queue<BrainTask> queue;

		public Brain(CharacterEntity entity)
		{
			character = entity;
			queue = new Queue<BrainTask>();
		}

		public BrainTask GetCurrentTask ()
		{
			return queue.Count > 0 ? queue.Peek() : null;
		}

		public void Update ()
		{
			var repeatUpdate = true;
			// Looping lets tasks that finish instantly hand over to the next one in the same call.
			// For example, an exit-home task followed by a move-to task both start within one
			// Update.
			while (repeatUpdate) {
				repeatUpdate = false;
				if (queue.Count > 0) {
					var currentTask = queue.Peek();
					if (!currentTask.IsStarted()) {
						currentTask.Start();
					}
					if (currentTask.Update()) {
						// The task is dequeued before Stop runs, so Stop code that reads the queue
						// no longer sees it.
						queue.Dequeue();
						currentTask.Stop();
						repeatUpdate = true;
					}
				}
			}
		}

		public void Reset ()
		{
			// Only started tasks get Stop, so queued tasks that never ran never see a Stop without
			// a Start.
			while (queue.Count > 0) {
				var task = queue.Dequeue();
				if (task.IsStarted()) {
					task.Stop();
				}
			}
		}

		public void PushTask (BrainTask task)
		{
			task.SetOwner(character);
			queue.Enqueue(task);
		}	

		public void SendEvent (string ev)
		{
			var task = GetCurrentTask();
			if (task != null) {
				task.SendEvent(ev);
			}
		}

		public int GetTaskCount ()
		{
			return queue.Count;
		}

	}
}
