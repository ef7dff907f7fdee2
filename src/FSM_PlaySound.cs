/*
 * Counts time down by the frame delta on each update. Once it drops below zero, it asks the
 * SoundManager singleton to play soundName and then finishes.
 */
using HutongGames.PlayMaker;
using GartaLin.Components;
using UnityEngine;
using GartaLin;
using GartaLin.Services;
using GartaLin.Classes;
using uFrame.Kernel;
using GartaLin.Commands;

/// <summary>
/// Custom actions
/// </summary>
[UIHint(UIHint.Description)]
[Tooltip("Custom actions")]
public class FSM_PlaySound : FsmStateAction
{
    public FsmGameObject go = new FsmGameObject();
    public FsmFloat time = new FsmFloat();
    public FsmString soundName = new FsmString();
    public FsmVector3 soundPosition = new FsmVector3();

    public override void Reset()
    {
        base.Reset();
        go.Value = null;
        time.Value = 0;
        soundName.Value = null;
    }

    public override void OnUpdate()
    {
        // The FsmFloat itself is decremented. A time of 0 therefore plays on the first update,
        // because 0 minus any positive delta is below zero.
        time.Value -= Time.deltaTime;

        if (time.Value < 0f)
        {
            SoundManager.GetInstance().PlaySound(soundName.Value, false, -1f);

            Finish();
        }
    }

    public override void OnEnter()
    {

    }
}
