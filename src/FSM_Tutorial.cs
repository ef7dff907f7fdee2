/*
 * Shows a tutorial hint of the selected type through the NewTutorialService resolved from the
 * uFrame container, then finishes. With a target object the hint is built around that object's
 * ResourceMapEntity and message. Without one it points at a fixed spot next to the scene object
 * named slot-0.
 */
using HutongGames.PlayMaker;
using GartaLin.Components;
using UnityEngine;
using GartaLin;
using GartaLin.Services;
using GartaLin.Classes;
using uFrame.Kernel;
using uFrame.Kernel.Interfaces;
using uFrame.Attributes;

/// <summary>
/// Custom actions
/// </summary>
[UIHint(UIHint.Description)]
[Tooltip("Custom actions")]
public class FSM_Tutorial : FsmStateAction
{
    public FsmGameObject targetGameObject = new FsmGameObject();
    /// <summary>
    /// Defaults to the enum's first value, index 0.
    /// </summary>
    public FsmEnum fsmEnum = new FsmEnum("TutorialType", typeof(NewTutorialService.eTutorialType), 0);
    public FsmString fsmMessage = new FsmString();

    public override void Reset()
    {
        base.Reset();
        targetGameObject.Value = null;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // The fallback anchor is 1.5 units left of slot-0, with a 90-degree z rotation. If no
        // object of that name exists, GameObject.Find returns null and the fallback line throws.
        if(targetGameObject.Value != null)
            uFrameKernel.Container.Resolve<NewTutorialService>().ShowTutorial(new TutorialTargetResourceMapEntity(targetGameObject.Value.GetComponent<ResourceMapEntity>(), fsmMessage.Value), (NewTutorialService.eTutorialType)fsmEnum.Value);
        else
            uFrameKernel.Container.Resolve<NewTutorialService>().ShowTutorial(new TutorialTargetPosition(GameObject.Find("slot-0").transform.position + Vector3.left * 1.5f, new Vector3(0, 0, 90), fsmMessage.Value), (NewTutorialService.eTutorialType)fsmEnum.Value);

        Finish();
    }
}
