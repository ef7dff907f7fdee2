// Stand-in for PlayMaker's PlayMakerFSM component: an FSM whose states, actions and transitions come from the scene file.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    static readonly List<PlayMakerFSM> enabledFsms = new List<PlayMakerFSM>();

    public string FsmName = "FSM";
    public string startState;
    public List<FsmTransition> globalTransitions = new List<FsmTransition>();
    List<FsmState> definition = new List<FsmState>();
    System.Tuple<GameObject> definedOn; // wrapped so Instantiate's reference remapping leaves it pointing at the original
    Fsm fsm;

    // The states as the scene file gives them; each FSM instance runs its own copy (Instantiate shares this list).
    public List<FsmState> states { get { return definition; } set { definition = value ?? new List<FsmState>(); definedOn = System.Tuple.Create(gameObject); } }

    public Fsm Fsm { get { if (fsm == null) Build(); return fsm; } }
    public string ActiveStateName { get { return Fsm.ActiveStateName; } }

    public void SendEvent(string eventName) { Fsm.Event(eventName); }

    public static void BroadcastEvent(string fsmEventName)
    {
        foreach (var f in enabledFsms.ToArray()) if (f != null) f.Fsm.Event(fsmEventName);
    }

    void Awake() { if (fsm == null) Build(); }
    void OnEnable() { if (!enabledFsms.Contains(this)) enabledFsms.Add(this); }
    void OnDisable() { enabledFsms.Remove(this); }
    void OnDestroy() { enabledFsms.Remove(this); }
    void Start() { Fsm.Start(startState); }
    void Update() { fsm.Update(); }
    void LateUpdate() { fsm.LateUpdate(); }

    void Build()
    {
        fsm = new Fsm { Name = FsmName, Owner = this, globalTransitions = globalTransitions ?? new List<FsmTransition>() };
        foreach (var s in definition)
        {
            var state = new FsmState { name = s.name, transitions = s.transitions ?? new List<FsmTransition>(), Fsm = fsm };
            foreach (var a in s.actions ?? new List<FsmStateAction>())
                if (a != null) { var copy = a.Copy(Remap); copy.Fsm = fsm; copy.State = state; state.actions.Add(copy); }
            fsm.States.Add(state);
        }
        foreach (var s in fsm.States)
            foreach (var a in s.actions)
                try { a.Awake(); } catch (System.Exception e) { Debug.LogException(e); }
    }

    // A reference into the prefab this FSM was cloned from points at the same place in the clone.
    GameObject Remap(GameObject g)
    {
        if (g == null || definedOn == null || definedOn.Item1 == null || definedOn.Item1 == gameObject) return g;
        Transform src = definedOn.Item1.transform, dst = transform;
        while (src.parent != null && dst.parent != null) { src = src.parent; dst = dst.parent; }
        if (!src.gameObject.isAsset) return g;
        var path = new List<int>();
        Transform t = g.transform;
        for (; t != null && t != src; t = t.parent) path.Add(t.GetSiblingIndex());
        if (t == null) return g;
        for (int i = path.Count - 1; i >= 0; i--) { if (path[i] >= dst.childCount) return g; dst = dst.GetChild(path[i]); }
        return dst.gameObject;
    }
}
