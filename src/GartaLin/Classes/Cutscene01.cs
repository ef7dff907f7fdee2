/*
 * Runs a scripted cutscene in which every worker whose type is not WORKER walks to this entity and
 * then vanishes. StartScene launches the coroutine, which shows the cutscene and turns input off.
 * It then waits until the chosen workers are free, queues a walk to this entity for each one and
 * waits until all are free again. Next it plays a big flash and hides the workers one by one with
 * an effect. Last, it hides the cutscene, turns input back on and publishes TASK_FINISHED with
 * this entity's guid. Each worker's workerStatus is the shared signal that the waiting loops poll.
 */
using WellFired;
using UnityEngine;
using UniRx;
using System.Collections;
using GartaLin.Services;

using Resource = GartaLin.Resource;
using GartaLin.Interfaces;
using System.Linq;
using BehaviorDesigner.Runtime;
using GartaLin.Classes.CharacterActions;
using UnityStandardAssets.ImageEffects;

namespace GartaLin.Classes 
{
    public class Cutscene01 : ResourceMapEntity
    {
        public Cutscene01()
        {
        }

        public override void Awake()
        {
            base.Awake();
        }

        public void StartScene()
        {
            StartCoroutine(_SceneCoroutine());
        }

        public IEnumerator _SceneCoroutine() {
            Publish(new ShowCutsceneCmd());

            uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = false;
            // The array is taken once, so a worker destroyed later compares equal to null and is
            // skipped by every loop below.
            var workers = FindObjectsOfType<WorkerEntity>().Where(x => x.workerType != WorkerEntity.eWorkerType.WORKER).ToArray();
            bool isAllFree = false;
            // Polls once per frame until no chosen worker is busy, so ResetBrain below does not
            // cut off a running job. An empty array passes after a single frame.
            while (!isAllFree)
            {
                isAllFree = true;
                foreach (var worker in workers)
                {
                    if (worker != null && worker.workerStatus != WorkerEntity.eWorkerStatus.FREE)
                    {
                        isAllFree = false;
                        break;
                    }
                }
                yield return null;
            }

            // i counts only non-null workers and goes to CharacterTaskMoveTo as its second
            // argument, so three workers get 0, 1 and 2.
            int i = 0;
            foreach (var worker in workers)
            {
                if (worker != null)
                {
                    worker.ResetBrain();
                    // BUSY is set before the tasks are queued, so the next loop cannot pass at
                    // once. The pushed function task sets the status back to FREE when it runs.
                    worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
                    worker.brain.PushTask(new CharacterTaskExitHome());
                    worker.brain.PushTask(new CharacterTaskMoveTo(gameObject, i));
                    worker.brain.PushTask(new CharacterFunctionTask((CharacterEntity character) => {
                        (character as WorkerEntity).workerStatus = WorkerEntity.eWorkerStatus.FREE;
                    }));
                    i++;
                }
            }

            isAllFree = false;
            while (!isAllFree)
            {
                isAllFree = true;
                foreach (var worker in workers)
                {
                    if (worker != null && worker.workerStatus != WorkerEntity.eWorkerStatus.FREE)
                    {
                        isAllFree = false;
                        break;
                    }
                }
                yield return null;
            }

            Publish(new PlayFXCmd {
                fxName = "fx-flash-big",
                position = GetFXPosition()
            });

            // Gives the flash half a second before the workers start to disappear.
            yield return new WaitForSeconds(0.5f);

            foreach (var worker in workers)
            {
                if (worker != null)
                {
                    if (!string.IsNullOrEmpty(fxFinished))
                    {
                        Publish(new PlayFXCmd {
                            fxName = fxFinished,
                            position = worker.GetPosition(),
                            owner = this
                        });    
                    }
                    // The wait runs once per worker, so four workers take two seconds in all.
                    yield return new WaitForSeconds(0.5f);
                    worker.spriteRenderer.enabled = false;
                    worker.spriteRenderer.color = new Color(1, 1, 1, 0);
                }
            }
            Publish(new HideCutsceneCmd());
            yield return new WaitForSeconds(1f);
            uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = true;
            Publish(new GoalEventCmd {
                ev = "TASK_FINISHED",
                data = new object[] { guid }
            });
            yield return null;
        }
    }
}
