/*
 * Turns player orders on map targets into tasks and hands them to free workers. TryPushTask checks
 * the target, the path from the workers' home and the target's own veto, takes the required
 * resources out of stock and adds one task per worker slot. Update moves each task from ORDERED to
 * PENDING when the target allows it, then gives PENDING or WAITING tasks to free workers.
 * CancelTask stops the workers, removes the tasks and returns the resources.
 */
using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Classes.Path;
using GartaLin.Interfaces;
using GartaLin.Services;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// The player's orders. An order on a target that can be worked (free of blockers from its
    /// workers' home, its requirements in stock, a worker of its type in the level) takes the
    /// required resources (Task.lockedResources, given back on cancel) and makes one task a worker
    /// slot; each frame the tasks go, in order, to free workers of the target's type, and a task
    /// that finds none waits (WAITING) until one is free.
    /// </summary>
    public class TaskService : SystemServiceMonoBehavior
    {
        [Inject] public WorkerManager workerManager;
        [Inject] public ResourceManager resourceManager;

        private List<Task> tasks = new List<Task>();

        public override void Setup()
        {
            base.Setup();

            // Answers the query by filling the command's result with the target's lowest-slot
            // task, or null.
            this.OnEvent<RequestTaskCmd>().Subscribe(x => x.result = GetTaskForTarget(x.taskTarget));

            this.OnEvent<CancelTaskCmd>().Subscribe(x => CancelTask(x.taskTarget));

            // Only the FINISHED tasks of that target are removed; its other slots stay until they
            // finish or are cancelled.
            this.OnEvent<EventTaskCompleted>().Subscribe(x =>
                tasks.RemoveAll(t => t.target == x.target && t.status == Task.eTaskStatus.FINISHED));
        }

        public void Update()
        {
            // Does nothing until the uFrame kernel reports that it has loaded.
            if (!uFrameKernel.IsKernelLoaded)
            {
                return;
            }
            // Walks a copy, so changes made to tasks during the loop don't break the enumeration.
            foreach (Task task in tasks.ToArray())
            {
                // There is no else here, so a task that has just become PENDING is offered a
                // worker in the same frame.
                if (task.status == Task.eTaskStatus.ORDERED && task.target.CanTransiteToPending())
                {
                    task.Pending();
                }
                if (task.status == Task.eTaskStatus.PENDING || task.status == Task.eTaskStatus.WAITING)
                {
                    // Tasks are served in list order, so an earlier order gets the first free
                    // worker of its type.
                    WorkerEntity worker = workerManager.GetFreeWorker(task.target.GetWorkerType());
                    if (worker != null)
                    {
                        // A WAITING task is set back to PENDING before the worker starts it.
                        if (task.status == Task.eTaskStatus.WAITING)
                        {
                            task.Pending();
                        }
                        worker.StartTask(task);
                    }
                    else if (task.status == Task.eTaskStatus.PENDING)
                    {
                        task.status = Task.eTaskStatus.WAITING;
                        // Only slot 0 reports the wait to the target. Example: a three-slot order
                        // with no free worker turns all three tasks WAITING but calls OnTaskStatus
                        // once.
                        if (task.slotIndex == 0)
                        {
                            task.target.OnTaskStatus(task.status);
                        }
                    }
                }
            }
        }

        public Task GetTaskForTarget(ITaskTarget target)
        {
            // The target's lowest-slot task, or null when it has none.
            return tasks.Where(x => x.target == target).OrderBy(x => x.slotIndex).FirstOrDefault();
        }

        public bool TryPushTask(ITaskTarget target)
        {
            // One order per target: any existing task for it refuses a new one.
            if (target == null || GetTaskForTarget(target) != null)
            {
                return false;
            }
            if (!IsWorkable(target))
            {
                return false;
            }
            // A null path means there is nothing to walk, and the path check is skipped.
            Path path = GetPathToTarget(target);
            if (path != null && GetPathAvailableStatus(path) == eAvailableStatus.UNAVAILABLE)
            {
                ShowNoPath(target, path);
                return false;
            }
            if (target.OnTryPushTask() == eAvailableStatus.UNAVAILABLE)
            {
                return false;
            }

            // The requirement is copied item by item with Clone and taken from stock in one
            // PopResourcesCmd. A null requirement locks nothing.
            Resource[] lockedResources = target.GetRequire() == null
                ? new Resource[0]
                : target.GetRequire().Select(x => x.Clone()).ToArray();
            if (lockedResources.Length > 0)
            {
                Publish(new PopResourcesCmd { resources = lockedResources });
            }

            // Read once, so every slot of the order gets the same pending flag.
            bool isPending = target.CanTransiteToPending();
            // At least one slot: a worker count of 0 gives one task, and 3 gives slots 0, 1 and 2.
            // Only slot 0 holds the locked resources, so they are returned once on cancel.
            int count = Mathf.Max(1, target.GetWorkerCount());
            for (int i = 0; i < count; i++)
            {
                tasks.Add(new Task(target, i, i == 0 ? lockedResources : null, isPending));
            }
            Publish(new EventTaskCreated { target = target });
            return true;
        }

        public void CancelTask(ITaskTarget target)
        {
            Task[] cancelled = tasks.Where(x => x.target == target).OrderBy(x => x.slotIndex).ToArray();
            if (cancelled.Length == 0)
            {
                return;
            }
            // Workers on the target drop their tasks before the tasks are removed and marked
            // cancelled.
            foreach (WorkerEntity worker in workerManager.GetWorkersForTaskTarget(target))
            {
                worker.CancelTask();
            }
            foreach (Task task in cancelled)
            {
                tasks.Remove(task);
                task.Cancelled();
                if (task.lockedResources != null && task.lockedResources.Length > 0)
                {
                    Publish(new PushResourcesCmd { resources = task.lockedResources });
                }
            }
            Publish(new EventTaskCancelled { target = target });
        }

        public bool IsAvailable(ITaskTarget target)
        {
            return GetAvailableStatus(target) != eAvailableStatus.UNAVAILABLE;
        }

        /// <summary>ORDER when a free worker would take the order now, PENDING when it would wait, UNAVAILABLE when it cannot be given.</summary>
        public eAvailableStatus GetAvailableStatus(ITaskTarget target)
        {
            if (!IsWorkable(target))
            {
                return eAvailableStatus.UNAVAILABLE;
            }
            Path path = GetPathToTarget(target);
            if (path != null && GetPathAvailableStatus(path) == eAvailableStatus.UNAVAILABLE)
            {
                return eAvailableStatus.UNAVAILABLE;
            }
            // ORDER only when a free worker exists right now; otherwise the order would wait.
            return workerManager.GetFreeWorker(target.GetWorkerType()) != null ? eAvailableStatus.ORDER : eAvailableStatus.PENDING;
        }

        public eAvailableStatus GetPathAvailableStatus(GameObject from, GameObject to)
        {
            // The result is filled into the event by the handler that answers PathRequestEvent.
            PathRequestEvent request = new PathRequestEvent { from = from, to = to };
            Publish(request);
            return GetPathAvailableStatus(request.result);
        }

        /// <summary>PENDING for a path a worker can walk, UNAVAILABLE for none or a blocked one.</summary>
        public eAvailableStatus GetPathAvailableStatus(Path path)
        {
            if (path == null || !path.IsValid() || path.IsBlocked())
            {
                return eAvailableStatus.UNAVAILABLE;
            }
            return eAvailableStatus.PENDING;
        }

        /// <summary>Whether an order for this worker type waits for a worker.</summary>
        public bool IsHaveOrderedTask(WorkerEntity.eWorkerType workerType)
        {
            // ORDERED, PENDING and WAITING all count as not yet taken up by a worker.
            return tasks.Any(x => x.target.GetWorkerType() == workerType &&
                (x.status == Task.eTaskStatus.ORDERED || x.status == Task.eTaskStatus.PENDING || x.status == Task.eTaskStatus.WAITING));
        }

        /// <summary>Whether every worker of the target's order has arrived (or is working already).</summary>
        public bool IsAllWaitingOrRunning(ITaskTarget target)
        {
            // A target with no tasks yields true, since All holds on an empty sequence.
            return tasks.Where(x => x.target == target).All(x =>
                x.status == Task.eTaskStatus.WAITING_OTHERS || x.status == Task.eTaskStatus.RUNNING || x.status == Task.eTaskStatus.FINISHED);
        }

        private bool IsWorkable(ITaskTarget target)
        {
            // Needs some worker of the type in the level, free or not, and the required resources
            // in stock.
            return target != null && target.IsWorkAvailable() &&
                workerManager.IsHaveWorker(target.GetWorkerType()) &&
                resourceManager.HasResources(target.GetRequire());
        }

        /// <summary>The path from the home of the target's workers to it; null when there is nothing to walk.</summary>
        private Path GetPathToTarget(ITaskTarget target)
        {
            GameObject home = GetHome(target.GetWorkerType());
            // There is no path when there is no home or when the target is the home itself.
            if (home == null || home == target.GetGameObject())
            {
                return null;
            }
            PathRequestEvent request = new PathRequestEvent { from = home, to = target.GetGameObject() };
            Publish(request);
            return request.result;
        }

        private GameObject GetHome(WorkerEntity.eWorkerType workerType)
        {
            // Uses the home of the first registered worker of that type that has one. Failing that
            // it uses the main building, and otherwise null.
            WorkerEntity worker = workerManager.GetAllWorkers().FirstOrDefault(x => x.workerType == workerType && x.home != null);
            if (worker != null)
            {
                return worker.home.gameObject;
            }
            MainBuilding main = FindObjectOfType<MainBuilding>();
            return main != null ? main.gameObject : null;
        }

        private void ShowNoPath(ITaskTarget target, Path path)
        {
            // Shows a clickable hint with a red header and the translated no-path text, leaving
            // out the requirement, description and produce sections.
            Publish(new ShowHintCmd
            {
                target = target as IHintable,
                overrideHeader = TR._("game.message.nopath"),
                workerType = target.GetWorkerType(),
                showRequire = false,
                click = true,
                showDescription = false,
                showProduce = false,
                showWillProduce = false,
                headerColor = new Color(188.0f / 255.0f, 11.0f / 255.0f, 11.0f / 255.0f)
            });
            SoundManager.GetInstance().PlaySound("impossible_task");
            // When the path has a blocker, the blocker is punched in scale by 0.3 on each axis,
            // the path error is shown and an arrow points at it.
            GameObject blocker = path != null ? path.GetBlockerObject() : null;
            if (blocker != null)
            {
                iTween.PunchScale(blocker, iTween.Hash("amount", Vector3.one * 0.3f));
                Publish(new ShowErrorPathCmd { path = path });
                Publish(new ShowArrowCmd { target = blocker.GetComponent<IHintable>() });
            }
        }
    }
}
