/*
 * Spawns and houses workers of the prefab's type, one per building level, and shows how many are
 * inside through the child UIClipSlot icons. When the level initializes it counts matching workers
 * that have no home or already live here and creates only the shortfall; it also listens for the
 * bonus-worker spell to add one extra worker and later remove it. workers holds those currently
 * inside, while allworkers holds every worker created here or that has entered. RebuildIcons
 * derives the slot display from both lists, the level and the bonus flag.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using GartaLin.Components;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Services;
using static GartaLin.Extensions;
using uFrame.Kernel;

namespace GartaLin.Classes
{
	public class LivingBuilding : BaseBuilding
	{
		//--general
		private int maxSlotValue = 0;

		//--workers
		public GameObject workerPrefab;
		private List<WorkerEntity> workers = new List<WorkerEntity>();
		/// <summary>
		/// Creation order matters: the bonus-spell stop handler removes the last entry, expecting
		/// it to be the worker its start handler appended.
		/// </summary>
		private List<WorkerEntity> allworkers = new List<WorkerEntity>();

		//--slot
		private UIClipSlot[] slots;
		
		/// <summary>
		/// While true, RebuildIcons shows one slot beyond level for the bonus worker.
		/// </summary>
		private bool isAdditionalWorkerActive = false;

		public int skinIdx;
		public override void Awake ()
		{
			base.Awake ();

			// Slots must be collected before RebuildIcons, which indexes them in hierarchy order.
			slots = GetComponentsInChildren<UIClipSlot>();
			RebuildIcons();
		}

		public override void OnLevelInitialize ()
		{
			base.OnLevelInitialize ();

			// Example: at level 3, with one matching worker that has no home, only two workers are
			// created. A negative shortfall leaves the loop below idle.
			int dozingWorkersCount = FindObjectsOfType<WorkerEntity>().Where(x => workerPrefab != null && x.workerType == workerPrefab.GetComponent<WorkerEntity>().workerType &&
				(x.home == null || x.home == this))
				.Count();
			int toCreateCount = level - dozingWorkersCount;
			for (int i=0;i<toCreateCount;i++)
				CreateWorker(i);

			// Falls back to WORKER when the prefab lacks a WorkerEntity; the spell handlers react
			// only for WORKER-type buildings.
			var provideWorkerType = WorkerEntity.eWorkerType.WORKER;
			if (workerPrefab != null && workerPrefab.GetComponent<WorkerEntity>() != null)
				provideWorkerType = workerPrefab.GetComponent<WorkerEntity>().workerType;

			this.OnEvent<OnSpellStartedEvent> ().Subscribe (x => {
				if(x.spellType == eSpellType.BONUS_WORKER && provideWorkerType == WorkerEntity.eWorkerType.WORKER)
				{
					CreateWorker(allworkers.Count);
					isAdditionalWorkerActive = true;
				}
			});

			this.OnEvent<OnSpellStoppedEvent>().Subscribe (x => {
				if(x.spellType == eSpellType.BONUS_WORKER && provideWorkerType == WorkerEntity.eWorkerType.WORKER)
				{
					// Removal waits inside a coroutine because the worker may still be busy when
					// the spell ends.
					StartCoroutine(RemoveWorker(allworkers[allworkers.Count - 1]));
					isAdditionalWorkerActive = false;
				}
			});

		}

		/// <summary>
		/// Polls once per end of frame until the worker is free and empty-handed, then drops it
		/// from both lists and deactivates it. After that it clamps maxSlotValue to level so the
		/// bonus slot hides.
		/// </summary>
		private IEnumerator RemoveWorker(WorkerEntity entity)
		{
			bool workerNotRemoved = true;
			while(workerNotRemoved)
			{
				if(entity.IsFree() && !entity.IsCarryingAnything())
				{
					if(workers.Contains(entity))
						workers.Remove(entity);
					DestroyWorker(entity);
					workerNotRemoved = false;
					RebuildIcons();
				}
				
				yield return new WaitForEndOfFrame();
			}

			if(maxSlotValue > level)
				maxSlotValue = level;
			
			RebuildIcons();

		}

		private void CreateWorker(int i)
		{
			// Each worker spawns at entry point 0 and is parented under the scene object named
			// "root".
			GameObject worker = Object.Instantiate(workerPrefab, this.GetEntryPoint(0), Quaternion.identity);
			worker.transform.parent = GameObject.Find("root").transform;
			
			// Home is assigned before RegisterWorkerCmd is published, so the registered worker
			// already points back here.
			worker.GetComponent<WorkerEntity>().home = this;
			worker.GetComponent<WorkerEntity>().homeSlot = 0;

			Publish(new RegisterWorkerCmd{worker = worker.GetComponent<WorkerEntity>()});
			
			if(worker.GetComponent<WorkerEntity>().isNeedHideHome)
				worker.GetComponent<WorkerEntity>().EnterHome();

			worker.GetComponent<WorkerEntity>().LoadConfig();
			worker.GetComponent<WorkerEntity>().SetSkinIndex(skinIdx);

			// Appended last, so the most recently created worker is the one a spell stop removes.
			allworkers.Add(worker.GetComponent<WorkerEntity>());
		}

		public void DestroyWorker(WorkerEntity worker)
		{
			// The worker is unregistered and deactivated, not destroyed.
			Publish(new UnRegisterWorkerCmd{worker = worker});
			RebuildIcons();
			allworkers.Remove(worker);

			worker.gameObject.SetActive(false);

		}

		public override void OnLevelIncrease ()
		{
			base.OnLevelIncrease ();
			
			// One new worker per level increase.
			CreateWorker(level-1);
		}

		

		public void EnterWorker(WorkerEntity worker)
		{
			workers.Add(worker);
			if(allworkers.IndexOf(worker) < 0)
				allworkers.Add(worker);
			
			// Example: three workers inside at level 2 set maxSlotValue to 3, so three slots stay
			// visible.
			maxSlotValue = maxSlotValue < workers.Count ? workers.Count : maxSlotValue;
			RebuildIcons();
		}
		public bool ExitWorker(WorkerEntity worker)
		{
			
			// Returns false when the worker was not inside; icons are rebuilt either way.
			bool workersRemoveResult = workers.Remove(worker);
			RebuildIcons();
			
			return workersRemoveResult;
		}

		public void RebuildIcons()
		{
			for(int i=0;i<slots.Length;i++)
			{
				// Example: level 2, bonus active, maxSlotValue 2 and one worker inside gives slots
				// 0–2 visible, only slot 0 enabled, and the rest hidden.
				int curLevel = isAdditionalWorkerActive ? level + 1 : level;
				if(i < Mathf.Max(maxSlotValue, curLevel))
				{
					slots[i].ToggleVisible(true);
					slots[i].ToggleEnabled(i < workers.Count);
				}
				else
				{
					slots[i].ToggleVisible(false);
				}
			}
		}

		public bool CanProvideWorker(WorkerEntity.eWorkerType workerType)
		{
			if(workerPrefab != null && workerPrefab.GetComponent<WorkerEntity>().workerType == workerType)
				return true;
			return false;
		}

		public void SetSkin(int skinIndex)
		{
			// skinIdx is not updated here, so workers created afterwards still take skinIdx.
			foreach (var curWorker in allworkers) {
				curWorker.SetSkinIndex(skinIndex);
			}
		}
	}
}
