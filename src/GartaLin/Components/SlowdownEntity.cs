/*
 * Tracks which workers stand inside a fixed box taken from the trigger collider and messages each
 * worker when it enters or leaves. The box is read once in Awake, the worker list comes from
 * WorkerManager after the kernel loads, and Update rescans whenever workTimer ticks. Finishing the
 * repair task stops the effect, disables scanning and sends a stop to every worker still listed.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using uFrame.Kernel;

using UnityEngine;

using GartaLin.Classes;
using GartaLin.Services;

namespace GartaLin.Components
{
	/// <summary>
	/// Entity which creates a circle in map in which the speed of all workers is multiplied with a value. 
	/// </summary>
	public class SlowdownEntity : ResourceRepairable
	{
		/// <summary>
		/// The affect entities.
		/// </summary>
		List<WorkerEntity> affectEntities = new List<WorkerEntity>();
		/// <summary>
		/// The bounds.
		/// </summary>
		Bounds bounds;

		/// <summary>
		/// The worker manager.
		/// </summary>
		WorkerManager workerManager;
		/// <summary>
		/// The fx.
		/// </summary>
		public FXEntity fx;
		/// <summary>
		/// The trigger.
		/// </summary>
		public BoxCollider2D trigger;
		/// <summary>
		/// The work timer.
		/// </summary>
		private Timer workTimer = new Timer(0.2f);
		/// <summary>
		/// The is enabled.
		/// </summary>
		private bool isEnabled = true;

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		public override void Awake()
		{
			base.Awake();
			// get bound size of the map only once, it's static
			bounds = this.trigger.bounds;
			// The centre is rebuilt with z 0 to match worker positions, which the scan casts to
			// Vector2 so they also have z 0. The collider is then disabled and only supplies the
			// size.
			bounds.center = new Vector3(bounds.center.x, bounds.center.y);

			trigger.enabled = false;
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override IEnumerator Start()
		{
			fx.StartEmission();
			return base.Start();
		}

		/// <summary>
		/// Initializes the states.
		/// </summary>
		public override void InitializeStates()
		{
			List<Transform> items = new List<Transform>();
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform item = transform.GetChild(i);
				// Children whose names start with an underscore stay active and are not used as
				// states; the rest start hidden, in child order.
				if (!item.name.StartsWith("_"))
				{
					items.Add(item);
					item.gameObject.SetActive(false);
				}
			}
			stateTransforms = items.ToArray();
		}

		/// <summary>
		/// Kernels the loaded.
		/// </summary>
		public override void KernelLoaded()
		{
			base.KernelLoaded();
			workerManager = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>();
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		public override void Update()
		{
			base.Update();
			// No scan runs until KernelLoaded resolves workerManager, or after the task finishes.
			if (workerManager != null)
			{
				if (workTimer.Tick() && isEnabled)
				{
					var workers = workerManager.GetAllWorkers();
					for (int i = 0; i < workers.Count; i++)
					{
						bool isInside = bounds.Contains((Vector2)workers[i].transform.position);
						// find existing entity that still inside bounding
						int index = affectEntities.IndexOf(workers[i]);
						// A worker gets one start message on entering and one stop on leaving;
						// IndexOf stops it being listed twice while it stays inside. A worker that
						// drops out of GetAllWorkers while listed stays listed until StopEffect.
						if (index > -1 && !isInside)
						{
							affectEntities[index].SendMessage("OnSlowdownEffectStop", SendMessageOptions.DontRequireReceiver);
							affectEntities.RemoveAt(index);
						}
						else if (index < 0 && isInside)
						{
							// no existing entity in list
							affectEntities.Add(workers[i]);
							workers[i].SendMessage("OnSlowdownEffectStart", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
		}

		/// <summary>
		/// Raises the task completed event.
		/// </summary>
		public override void OnTaskFinished()
		{
			base.OnTaskFinished();
			fx.StopEmission();
			// isEnabled is cleared before StopEffect empties the list, so later ticks cannot add
			// workers back and send new start messages.
			isEnabled = false;
			// Send stop to all existing entities that still not receive it.
			this.StopEffect();
		}

		/// <summary>
		/// Stops the effect.
		/// </summary>
		void StopEffect()
		{
			for (int i = 0; i < affectEntities.Count; i++)
			{
				affectEntities[i].SendMessage("OnSlowdownEffectStop", SendMessageOptions.DontRequireReceiver);
			}
			affectEntities.Clear();
		}

		/// <summary>
		/// Raises the disable event.
		/// </summary>
		void OnDisable()
		{
			// DO NOT send stop, It's already be handled when resource repair event.
		}
	}
}
