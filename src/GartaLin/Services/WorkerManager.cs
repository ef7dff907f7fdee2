/*
 * Tracks registered workers from register and unregister commands and answers queries about them.
 * Every query first drops destroyed workers.
 */
using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    /// <summary>The level's workers: they register once they reach home and leave when their house drops them.</summary>
    public class WorkerManager : SystemServiceMonoBehavior
    {
        private List<WorkerEntity> workers = new List<WorkerEntity>();

        public override void Setup()
        {
            base.Setup();

            this.OnEvent<RegisterWorkerCmd>().Subscribe(x =>
            {
                // Null workers and repeat registrations are ignored.
                if (x.worker != null && !workers.Contains(x.worker))
                {
                    workers.Add(x.worker);
                }
            });

            this.OnEvent<UnRegisterWorkerCmd>().Subscribe(x => workers.Remove(x.worker));
        }

        public List<WorkerEntity> GetAllWorkers()
        {
            // Removes entries that compare equal to null, as destroyed Unity objects do, and
            // returns the live list itself rather than a copy.
            workers.RemoveAll(x => x == null);
            return workers;
        }

        public WorkerEntity GetFreeWorker(WorkerEntity.eWorkerType workerType)
        {
            // Returns the first match in registration order, or null.
            return GetAllWorkers().FirstOrDefault(x => x.workerType == workerType && x.gameObject.activeInHierarchy && x.IsFree() && !x.HaveTask());
        }

        public bool IsHaveWorker(WorkerEntity.eWorkerType workerType)
        {
            // Counts any worker of the type, busy or inactive.
            return GetAllWorkers().Any(x => x.workerType == workerType);
        }

        public WorkerEntity[] GetWorkersForTaskTarget(ITaskTarget target)
        {
            // Workers whose current task points at this target.
            return GetAllWorkers().Where(x => x.GetCurrentTask() != null && x.GetCurrentTask().target == target).ToArray();
        }
    }
}
