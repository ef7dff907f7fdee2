/*
 * Lists what a hint needs from an object: hint and progress-bar positions, header and description,
 * and a display string plus a Resource array each for require, produce, will-produce and stack.
 */
using UnityEngine;

namespace GartaLin.Interfaces
{
    /// <summary>An object that shows the hint panel, progress bars and arrows.</summary>
    public interface IHintable
    {
        Vector3 GetHintPosition();
        Vector3 GetProgressBarPosition();
        string GetHeader();
        string GetDescription();
        string GetRequireString();
        Resource[] GetRequire();
        Classes.WorkerEntity.eWorkerType GetWorkerType();
        string GetProduceString();
        Resource[] GetProduce();
        string GetWillProduceString();
        Resource[] GetWillProduce();
        string GetStackString();
        Resource[] GetStack();
    }
}
