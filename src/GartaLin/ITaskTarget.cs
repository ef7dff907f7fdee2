/*
 * Declares what a worker task needs from its target. These are callbacks for status, progress,
 * finish and animator events, and positions for the marker and progress bar. They also include the
 * interaction count, action and sound, the worker count and type, and the resources required and
 * produced.
 */
using UnityEngine;

namespace GartaLin
{
    /// <summary>Anything a worker can be ordered to work on.</summary>
    public interface ITaskTarget
    {
        void OnTaskStatus(Task.eTaskStatus status);
        void OnTaskProgress(float progress);
        void OnTaskFinished();
        void OnWorkerAnimatorEvent(string name);
        void SetupTask(Brain brain);
        GameObject GetGameObject();
        Vector3 GetPosition();
        Vector3 GetProgressBarPosition();
        Vector3 GetTaskMarkerPosition();
        float GetInteractCount();
        float GetInteractAction();
        string GetInteractSoundKey();
        eSoundMode GetInteractSoundMode();
        int GetWorkerCount();
        Classes.WorkerEntity.eWorkerType GetWorkerType();
        Resource[] GetRequire();
        Resource[] GetProduce();
        bool IsWorkAvailable();
        bool CanTransiteToPending();
        /// <summary>
        /// The returned eAvailableStatus says whether the pushed task can start now, must wait, or
        /// cannot be given.
        /// </summary>
        eAvailableStatus OnTryPushTask();
    }
}
