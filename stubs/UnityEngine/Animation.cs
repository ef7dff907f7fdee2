// Stand-in for Unity's Animator: holds parameters, layer weights and each layer's current state, playing the states the scene file declares (name, tag, length, loop, next, events) over scaled time; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateTag;
        public float normalizedTime { get; internal set; }
        public bool IsTag(string tag) { return (stateTag ?? "") == tag; }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        public class StateEvent
        {
            public float time;
            public string function;
            public string stringParameter;
        }

        // A state as the scene file declares it; `next` is entered when a non-looping state reaches its end.
        [Serializable]
        public class StateDef
        {
            public string name = "";
            public string tag = "";
            public int layer;
            public float length = 1f;
            public float speed = 1f;
            public bool loop;
            public string next;
            public List<StateEvent> events = new List<StateEvent>();
        }

        class LayerState
        {
            public StateDef state;
            public float time;
            public LayerState Copy() { return (LayerState)MemberwiseClone(); }
        }

        [SerializeField] List<StateDef> m_States = new List<StateDef>();
        [SerializeField] int m_LayerCount = 1;
        [SerializeField] float[] m_LayerWeights;
        [SerializeField] float m_Speed = 1f;

        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, bool> bools = new Dictionary<int, bool>();
        Dictionary<int, string> names = new Dictionary<int, string>();
        LayerState[] layers;
        float[] weights;
        int ownerId;

        static Animator() { Engine.BeforeUpdate += TickAll; }
        protected Animator() { ownerId = GetInstanceID(); }

        public static int StringToHash(string name) { return (int)Crc32.Compute(System.Text.Encoding.UTF8.GetBytes(name ?? "")); }

        // A copy made by Instantiate gets its own parameters and layer states on first use.
        void Own()
        {
            if (ownerId != GetInstanceID())
            {
                ownerId = GetInstanceID();
                floats = new Dictionary<int, float>(floats);
                bools = new Dictionary<int, bool>(bools); names = new Dictionary<int, string>(names);
                layers = layers?.Select(l => l.Copy()).ToArray();
                weights = (float[])weights?.Clone();
            }
            int count = layerCount;
            if (layers == null || layers.Length < count)
            {
                var old = layers ?? new LayerState[0];
                layers = new LayerState[count];
                weights = new float[count];
                for (int i = 0; i < count; i++)
                {
                    layers[i] = i < old.Length ? old[i] : new LayerState { state = m_States.FirstOrDefault(s => s.layer == i) ?? new StateDef { layer = i } };
                    weights[i] = i == 0 ? 1f : (m_LayerWeights != null && i < m_LayerWeights.Length ? m_LayerWeights[i] : 0f);
                }
            }
        }

        public int layerCount { get { return Math.Max(Math.Max(1, m_LayerCount), m_States.Count == 0 ? 0 : m_States.Max(s => s.layer) + 1); } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        int Key(string name) { int h = StringToHash(name); names[h] = name; return h; }

        public void SetFloat(string name, float value) { Own(); floats[Key(name)] = value; }
        public void SetFloat(int id, float value) { Own(); floats[id] = value; }
        /// <summary>
        /// Unity eases the parameter toward value over dampTime. Here both damping arguments are
        /// ignored and the value is set at once.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        /// <summary>
        /// Unity warns about a parameter that the controller lacks. This stub accepts any name or
        /// id, and a parameter never set reads as 0, or as false for GetBool.
        /// </summary>
        public float GetFloat(int id) { Own(); return floats.TryGetValue(id, out float v) ? v : 0f; }
        public void SetBool(string name, bool value) { Own(); bools[Key(name)] = value; }
        public void SetBool(int id, bool value) { Own(); bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { Own(); return bools.TryGetValue(id, out bool v) && v; }
        // A trigger stays set (there are no transitions to consume it); GetBool reads it, as in Unity.
        public void SetTrigger(string name) { SetBool(name, true); }
        public void SetTrigger(int id) { SetBool(id, true); }

        public float GetLayerWeight(int layerIndex) { Own(); return layerIndex >= 0 && layerIndex < weights.Length ? weights[layerIndex] : 0f; }
        public void SetLayerWeight(int layerIndex, float weight) { Own(); if (layerIndex > 0 && layerIndex < weights.Length) weights[layerIndex] = weight; }
        /// <summary>
        /// Unity takes layer names from the controller. This stub always answers "Base Layer" for
        /// layer 0 and "Layer n" otherwise, so FindState accepts full-path hashes only with those
        /// prefixes.
        /// </summary>
        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }

        StateDef FindState(int layer, int hash)
        {
            string layerName = GetLayerName(layer);
            return m_States.FirstOrDefault(s => s.layer == layer && (StringToHash(s.name) == hash || StringToHash(layerName + "." + s.name) == hash));
        }

        public bool HasState(int layerIndex, int stateID) { return FindState(layerIndex, stateID) != null; }

        /// <summary>
        /// Only the tag and the normalized time are filled in. Unity's other fields and checks,
        /// such as the name hashes, length, loop and IsName, do not exist here.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Own();
            if (layerIndex < 0 || layerIndex >= layers.Length) return default(AnimatorStateInfo);
            LayerState l = layers[layerIndex];
            return new AnimatorStateInfo
            {
                stateTag = l.state.tag, normalizedTime = l.time
            };
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateName, StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(null, stateNameHash, layer, normalizedTime); }
        // Transitions are not blended: a cross-fade enters the state at once.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { Enter(stateName, StringToHash(stateName), layer, normalizedTimeOffset); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { Enter(null, stateHashName, layer, normalizedTimeOffset); }
        /// <summary>
        /// The transition duration is ignored. The offset in seconds becomes a normalized time by
        /// dividing it by the state's length, so 0.5 s into a 2 s state enters at 0.25.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) { EnterFixed(stateName, StringToHash(stateName), layer, fixedTimeOffset); }
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) { EnterFixed(null, stateHashName, layer, fixedTimeOffset); }

        void EnterFixed(string name, int hash, int layer, float fixedTime)
        {
            Own();
            int l = LayerFor(hash, layer);
            StateDef s = FindState(l, hash);
            float len = s != null && s.length > 0 ? s.length : 1f;
            Enter(name, hash, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / len);
        }

        int LayerFor(int hash, int layer)
        {
            if (layer >= 0) return layer;
            for (int i = 0; i < layerCount; i++) if (FindState(i, hash) != null) return i;
            return 0;
        }

        void Enter(string name, int hash, int layer, float normalizedTime)
        {
            Own();
            int l = LayerFor(hash, layer);
            if (l >= layers.Length) return;
            StateDef s = FindState(l, hash);
            if (s == null)
            {
                // An animator with no states declared for the layer takes any state name (length 1 s, no tag).
                if (m_States.Any(d => d.layer == l)) { Debug.LogWarning("Animator.Play: state could not be found: " + (name ?? hash.ToString()) + " on " + this.name); return; }
                s = new StateDef { name = name ?? (names.TryGetValue(hash, out string n) ? n : hash.ToString()), layer = l };
            }
            LayerState ls = layers[l];
            if (float.IsNegativeInfinity(normalizedTime)) { if (ls.state == s || (ls.state.name == s.name && ls.state.layer == s.layer)) return; normalizedTime = 0f; }
            ls.state = s;
            ls.time = normalizedTime;
        }

        // Advances every layer by deltaTime (scaled by speed), firing the states' events and entering `next` states.
        public void Update(float deltaTime)
        {
            Own();
            for (int i = 0; i < layers.Length; i++)
            {
                LayerState l = layers[i];
                StateDef s = l.state;
                float len = s.length > 0 ? s.length : 1f;
                float before = l.time;
                l.time += deltaTime * m_Speed * s.speed / len;
                if (s.events != null && s.events.Count > 0 && l.time > before) FireEvents(s, before, l.time);
                if (!s.loop && l.time >= 1f && !string.IsNullOrEmpty(s.next) && l.state == s)
                {
                    StateDef next = FindState(i, StringToHash(s.next));
                    if (next != null) { l.state = next; l.time = 0f; }
                }
            }
        }

        void FireEvents(StateDef s, float from, float to)
        {
            foreach (var e in s.events.ToArray())
            {
                if (string.IsNullOrEmpty(e.function)) continue;
                bool crossed = s.loop ? Math.Floor(to - e.time) > Math.Floor(from - e.time) || (from == 0 && e.time == 0) : (from <= e.time && e.time < to) || (from == 0 && e.time == 0);
                if (crossed) gameObject.SendMessage(e.function, e.stringParameter ?? "", SendMessageOptions.DontRequireReceiver);
            }
        }

        static void TickAll()
        {
            float dt = Time.deltaTime;
            foreach (var a in FindObjectsOfType<Animator>())
                if (a.isActiveAndEnabled) a.Update(dt);
        }
    }
}
