/*
 * Waits for a delay that is counted down each frame, then publishes a PlayFXCmd through the Entity
 * found on go when the state was entered, and finishes. The effect is placed at fxPosition, or at
 * the entity's own position when that vector is zero.
 */
using HutongGames.PlayMaker;
using GartaLin.Components;
using UnityEngine;
using GartaLin;
using GartaLin.Services;

/// <summary>
/// Custom actions
/// </summary>
[UIHint(UIHint.Description)]
[Tooltip("Custom actions")]
public class FSM_PlayFXByTime : FsmStateAction
{
    public FsmGameObject go = new FsmGameObject();
    public FsmFloat time = new FsmFloat();
    public FsmString fxName = new FsmString();
    public FsmVector3 fxPosition = new FsmVector3();

    /// <summary>
    /// Cached in OnEnter. While it is null, OnUpdate returns early, so the countdown never starts
    /// and the action never finishes.
    /// </summary>
    private Entity entity;
    private float left;

    public override void Reset()
    {
        base.Reset();
        go.Value = null;
        time.Value = 0;
        fxName.Value = null;
    }

    public override void OnUpdate()
    {
        if (entity == null)
            return;

        left -= Time.deltaTime;

        if (left < 0f)
        {
            Vector3 spawnPosition = fxPosition.Value.sqrMagnitude > 0 ? fxPosition.Value : entity.transform.position;
            entity.Publish(new PlayFXCmd()
            {
                owner = entity,
                fxName = fxName.Value,
                position = spawnPosition
            });

            Finish();
        }
    }

    public override void OnEnter()
    {
        if (go.Value != null)
            entity = go.Value.GetComponent<Entity>();
        // Counted down on a copy, so each entry of the state waits the whole time again.
        left = time.Value;
    }
}
