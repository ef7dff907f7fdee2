/*
 * Repairable resource that switches to visual state 1 as soon as its task reports RUNNING;
 * otherwise it follows ResourceRepairable.
 */
using System.Collections.Generic;
using GartaLin.Interfaces;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class SwordResource : ResourceRepairable
    {
        public override void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            base.OnTaskStatus(taskStatus);
            if (taskStatus == Task.eTaskStatus.RUNNING)
            {
                // Applied after the base handler on every RUNNING report.
                SetState(1);
            }
        }

        public override void OnTaskFinished()
        {
            List<WorkerEntity> workers = uFrameKernel.Container.Resolve<WorkerManager>().GetAllWorkers();

            base.OnTaskFinished();
        }
    }
}
