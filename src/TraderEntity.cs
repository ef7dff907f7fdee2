/*
 * An NPC trader that stays enabled after interaction. Once its config loads, it shows its required
 * and produced resources on a flag. It plays an interact animation when its task is running.
 */
using Common;
using Invert.Attributes;
using GartaLin;
using GartaLin.Classes;
using UnityEngine;

public class TraderEntity : NPCCharacterEntity
{
    public string interactAnimationName;
    public TraderFlagComponent flagComponent;
    
    public override void Awake()
    {
        // This is set before base.Awake runs, so the base setup already sees the value.
        disableOnInteract = false;
        base.Awake();
    }

    public override void LoadConfig()
    {
        base.LoadConfig();
        if (flagComponent != null)
        {
            flagComponent.SetupFlag(require, produce);
        }
    }

    public override void OnTaskStatus(Task.eTaskStatus taskStatus)
    {
        // CrossFade with zero duration switches to the animation at once. This step is skipped
        // when no animation name is set.
        if (taskStatus == Task.eTaskStatus.RUNNING && !string.IsNullOrEmpty(interactAnimationName))
        {
            animator.CrossFade(interactAnimationName, 0f);
        }

        base.OnTaskStatus(taskStatus);
    }
}
