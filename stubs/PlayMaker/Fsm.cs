// Stand-in for PlayMaker's runtime (HutongGames.PlayMaker): states holding actions, event transitions, and the action base class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmTransition
    {
        public string eventName;
        public string toState;
        public string EventName { get { return eventName; } }
        public string ToState { get { return toState; } }
    }

    public class FsmState
    {
        public string name;
        public List<FsmStateAction> actions = new List<FsmStateAction>();
        public List<FsmTransition> transitions = new List<FsmTransition>();
        public string Name { get { return name; } }
        public FsmStateAction[] Actions { get { return actions.ToArray(); } }
        public Fsm Fsm { get; internal set; }
    }

    public abstract class FsmStateAction
    {
        public bool Enabled = true;
        public Fsm Fsm { get; internal set; }
        public FsmState State { get; internal set; }
        public GameObject Owner { get { return Fsm == null ? null : Fsm.GameObject; } }
        public bool Finished { get; internal set; }

        public virtual void Awake() { }
        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnLateUpdate() { }
        public virtual void OnExit() { }
        public void Finish() { Finished = true; }

        // A copy for one FSM instance: variables are copied too, object references go through remap.
        internal FsmStateAction Copy(Func<GameObject, GameObject> remap)
        {
            var copy = (FsmStateAction)MemberwiseClone();
            for (Type t = GetType(); t != typeof(FsmStateAction); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(copy);
                    if (v is NamedVariable nv) { nv = nv.Copy(); if (nv is FsmGameObject g) g.value = remap(g.value); f.SetValue(copy, nv); }
                    else if (v is GameObject go) f.SetValue(copy, remap(go));
                }
            return copy;
        }
    }

    public class Fsm
    {
        public const string FinishedEvent = "FINISHED";
        public string Name { get; internal set; }
        public PlayMakerFSM Owner { get; internal set; }
        public GameObject GameObject { get { return Owner == null ? null : Owner.gameObject; } }
        public List<FsmState> States { get; } = new List<FsmState>();
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName { get { return ActiveState == null ? null : ActiveState.name; } }
        public bool Started { get; private set; }
        internal List<FsmTransition> globalTransitions = new List<FsmTransition>();
        readonly Queue<string> early = new Queue<string>();
        FsmState next;
        bool running;

        public FsmState GetState(string stateName) { return States.FirstOrDefault(s => s.name == stateName); }

        // Takes the active state's transition for the event (else a global one); events sent before Start wait for it.
        public void Event(string eventName)
        {
            if (!Started) { early.Enqueue(eventName); return; }
            if (ActiveState == null) return;
            FsmTransition t = ActiveState.transitions.FirstOrDefault(x => x.eventName == eventName)
                ?? globalTransitions.FirstOrDefault(x => x.eventName == eventName);
            if (t == null) return;
            FsmState to = GetState(t.toState);
            if (to == null) { Debug.LogError("FSM " + Name + ": no state " + t.toState); return; }
            next = to;
            if (!running) Drain();
        }

        internal void Start(string startState)
        {
            if (Started) return;
            Started = true;
            next = GetState(startState ?? "") ?? States.FirstOrDefault();
            Drain();
            while (early.Count > 0) Event(early.Dequeue());
        }

        internal void Update() { Step(a => a.OnUpdate()); }
        internal void LateUpdate() { Step(a => a.OnLateUpdate()); }

        void Step(Action<FsmStateAction> call)
        {
            if (ActiveState == null || running) return;
            running = true;
            try
            {
                foreach (var a in ActiveState.actions.ToArray())
                    if (a.Enabled && !a.Finished) { Call(a, call); if (next != null) break; }
                CheckFinished();
            }
            finally { running = false; }
            Drain();
        }

        void Drain()
        {
            if (running) return;
            running = true;
            try
            {
                for (int guard = 0; next != null; guard++)
                {
                    if (guard > 100) { Debug.LogError("FSM " + Name + ": endless loop of transitions at state " + next.name + "; FSM stopped"); next = null; ActiveState = null; break; }
                    FsmState to = next;
                    if (ActiveState != null) foreach (var a in ActiveState.actions.ToArray()) if (a.Enabled) Call(a, x => x.OnExit());
                    next = null;
                    Enter(to);
                }
            }
            finally { running = false; }
        }

        void Enter(FsmState s)
        {
            ActiveState = s;
            Debug.Log("FSM " + Name + ": state " + s.name + " (on " + (GameObject == null ? "?" : GameObject.name) + ")");
            foreach (var a in s.actions) a.Finished = false;
            foreach (var a in s.actions.ToArray())
                if (a.Enabled) { Call(a, x => x.OnEnter()); if (next != null) return; }
            CheckFinished();
        }

        void CheckFinished()
        {
            if (next != null || ActiveState == null || !ActiveState.actions.All(a => a.Finished || !a.Enabled)) return;
            FsmTransition t = ActiveState.transitions.FirstOrDefault(x => x.eventName == FinishedEvent)
                ?? globalTransitions.FirstOrDefault(x => x.eventName == FinishedEvent);
            if (t != null) next = GetState(t.toState);
        }

        static void Call(FsmStateAction a, Action<FsmStateAction> call)
        {
            try { call(a); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace HutongGames.PlayMaker.Actions
{
    // PlayMaker's own SendMessage action: calls a method by name on an object when its state is entered.
    public class SendMessage : FsmStateAction
    {
        public FsmGameObject gameObject = new FsmGameObject();
        public FsmString methodName = new FsmString();
        public FsmString argument = new FsmString();

        /// <summary>
        /// This stub always sends with DontRequireReceiver and at most a string argument, unlike
        /// PlayMaker's SendMessage, whose delivery, options and typed function call can be set.
        /// </summary>
        public override void OnEnter()
        {
            GameObject target = gameObject.Value != null ? gameObject.Value : Owner;
            if (string.IsNullOrEmpty(argument.Value)) target.SendMessage(methodName.Value, SendMessageOptions.DontRequireReceiver);
            else target.SendMessage(methodName.Value, argument.Value, SendMessageOptions.DontRequireReceiver);
            Finish();
        }
    }

    // PlayMaker's own Wait action: finishes after a time.
    public class Wait : FsmStateAction
    {
        public FsmFloat time = new FsmFloat();
        float left;

        public override void OnEnter() { left = time.Value; }
        /// <summary>
        /// This stub only counts down by Time.deltaTime, unlike PlayMaker's Wait, which also has a
        /// finish event to send and a real-time option.
        /// </summary>
        public override void OnUpdate() { left -= Time.deltaTime; if (left <= 0) Finish(); }
    }
}
