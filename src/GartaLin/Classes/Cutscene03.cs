/*
 * Runs an interactive scene: a click, if accepted, sends two workers to two cups, plays their
 * action animation, swaps the cups for thrown versions and reveals gold. OnInputDown asks
 * TaskService to accept this entity. When it does, the click pops the required resources, swaps
 * the hint for a task marker, disables further clicks and starts _RunScene. The coroutine claims
 * two free WORKER workers one after the other and tracks their arrival through two local flags set
 * by queued function tasks. It finishes by restoring input and publishing TASK_FINISHED with this
 * entity's guid.
 */
using UnityEngine;
using UniRx;
using System.Collections;
using GartaLin.Services;

namespace GartaLin.Classes 
{
    public class Cutscene03 : NPCCharacterEntity
    {
        /// <summary>
        /// leftCup and rightCup are the workers' destinations. Each must carry an ITaskTarget
        /// component, because its position is read to face the worker.
        /// </summary>
        public GameObject leftCup;
        public GameObject rightCup;
        /// <summary>
        /// The throw objects replace the cups once the action ends.
        /// </summary>
        public GameObject leftCupThrow;
        public GameObject rightCupThrow;
        /// <summary>
        /// Gold is shown half a second after the cups are swapped.
        /// </summary>
        public GameObject gold;

        public Cutscene03()
        {
        }

        public override void Awake()
        {
            base.Awake();
        }

        public override void OnInputDown()
        {
            if (isEnabled)
            {
                // isEnabled is cleared only when the push is accepted, so a refused click leaves
                // the entity clickable.
                if (uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>().TryPushTask(this))
                {
                    Publish(new PopResourcesCmd { resources = GetRequire() });
                    Publish(new HideHintCmd { target = this });
                    Publish(new ShowTaskMarkerCmd { target = this });
                    isEnabled = false;
                    StartCoroutine(_RunScene());
                }
            }
            else
            {
                // A click on a disabled entity is forwarded as a message only when eventOnDisabled
                // is set.
                if (eventOnDisabled)
                {
                    gameObject.SendMessage("OnInputDownDisabled", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public IEnumerator _RunScene()
        {
            // Input is off for the whole scene, including the possibly long wait for free workers.
            uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = false;
            bool isLeftWorkerReachPosition = false;
            bool isRightWorkerReachPosition = false;

            // Polls every frame until a free WORKER exists. The left worker is marked BUSY before
            // the second lookup runs.
            var worker = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>().GetFreeWorker(WorkerEntity.eWorkerType.WORKER);
            while (worker == null)
            {
                yield return null;
                worker = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>().GetFreeWorker(WorkerEntity.eWorkerType.WORKER);
            }

            worker.ResetBrain();
            worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
            worker.brain.PushTask(new CharacterActions.CharacterTaskExitHome());
            worker.brain.PushTask(new CharacterActions.CharacterTaskMoveTo(leftCup));
            // The closure captures the local flag, so the coroutine sees it flip when the worker
            // reaches this task.
            worker.brain.PushTask(new CharacterActions.CharacterFunctionTask((CharacterEntity character) =>
            {
                isLeftWorkerReachPosition = true;
            }));
            var leftWorker = worker;

            worker = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>().GetFreeWorker(WorkerEntity.eWorkerType.WORKER);
            while (worker == null)
            {
                yield return null;
                worker = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>().GetFreeWorker(WorkerEntity.eWorkerType.WORKER);
            }

            worker.ResetBrain();
            worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
            worker.brain.PushTask(new CharacterActions.CharacterTaskExitHome());
            worker.brain.PushTask(new CharacterActions.CharacterTaskMoveTo(rightCup));
            worker.brain.PushTask(new CharacterActions.CharacterFunctionTask((CharacterEntity character) =>
            {
                isRightWorkerReachPosition = true;
            }));
            var rightWorker = worker;

            // Both flags must be set, in either order, before the action starts.
            while (!isRightWorkerReachPosition || !isLeftWorkerReachPosition)
            {
                yield return null;
            }

            Publish(new HideTaskMarkerCmd { target = this });

            // Both workers play the same action animation while turned toward their own cup's
            // ITaskTarget position.
            leftWorker.GetComponent<Animator>().SetFloat("action_idx", 2);
            leftWorker.GetComponent<Animator>().SetBool("action", true);
            leftWorker.mover.LookAt(leftCup.GetComponent<ITaskTarget>().GetPosition());

            rightWorker.GetComponent<Animator>().SetFloat("action_idx", 2);
            rightWorker.GetComponent<Animator>().SetBool("action", true);
            rightWorker.mover.LookAt(rightCup.GetComponent<ITaskTarget>().GetPosition());

            // GetInteractCount's result is used as seconds, so a value of 3 keeps the action
            // running for three seconds.
            yield return new WaitForSeconds(GetInteractCount());
            leftWorker.GetComponent<Animator>().SetBool("action", false);
            rightWorker.GetComponent<Animator>().SetBool("action", false);
            // Workers are freed before the cups swap, so they do not wait for the gold reveal.
            leftWorker.FreeWorker();
            rightWorker.FreeWorker();

            leftCup.gameObject.SetActive(false);
            leftCupThrow.gameObject.SetActive(true);
            rightCup.gameObject.SetActive(false);
            rightCupThrow.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);

            gold.gameObject.SetActive(true);

            yield return new WaitForSeconds(1.5f);

            // Input comes back two seconds after the action ends: 0.5 s before the gold appears
            // plus 1.5 s after.
            uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = true;

            Publish(new GoalEventCmd
            {
                ev = "TASK_FINISHED",
                data = new object[] { guid }
            });
        }
    }
}
