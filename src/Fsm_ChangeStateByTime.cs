/*
 * PlayMaker action that starts a countdown from the given time on state entry. Once the countdown
 * drops below zero, it sends SendMessageSetState with the chosen index to the target object and
 * finishes.
 */
using HutongGames.PlayMaker;
using GartaLin.Classes;
using UnityEngine;

[UIHint(UIHint.Variable)]
[Tooltip("Custom actions")]
public class Fsm_ChangeStateByTime : FsmStateAction
{
	public FsmGameObject go 	= new FsmGameObject();
	public FsmFloat      time 	= new FsmFloat();
    public FsmInt        idx    = new FsmInt();
	private float        left;

	public override void Reset()
	{
		base.Reset();

		go.Value    = null;
		time.Value  = 0f;
        idx.Value   = 0;
	}
	
	public override void OnEnter()
	{
		left = time.Value;
	}

	public override void OnUpdate()
	{	
		// With no target set, the countdown is not advanced, so time spent without a target does
		// not count.
		if (this.go.Value == null) return;
		
		left -= Time.deltaTime;
		
		// Strictly below zero: a time of 0 fires on the first update with a positive deltaTime.
		if (this.left < 0)
		{
			this.go.Value.SendMessage("SendMessageSetState", this.idx.Value, SendMessageOptions.DontRequireReceiver);
			this.Finish();
		}
	}
}
