// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents with runtime listeners and persistent calls set from scene files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> calls = new List<PersistentCall>();

        // A copy with the same persistent calls and no runtime listeners, as Instantiate gives.
        internal UnityEventBase CloneEvent()
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            e.calls = calls.Select(c => new PersistentCall { target = c.target, method = c.method, argument = c.argument }).ToList();
            return e;
        }

        protected void InvokePersistent(Type argType, object value, bool hasValue)
        {
            foreach (var call in calls.ToArray())
            {
                if (call == null || call.target == null || string.IsNullOrEmpty(call.method)) continue;
                var receivers = new List<object> { call.target };
                if (call.target is GameObject go) receivers.AddRange(go.GetComponents<Component>());
                bool done = false;
                foreach (var r in receivers)
                    if (TryCall(r, call, argType, value, hasValue)) { done = true; break; }
                if (!done) Debug.LogWarning("UnityEvent: no method " + call.method + " on " + call.target.name);
            }
        }

        static bool TryCall(object target, PersistentCall call, Type argType, object value, bool hasValue)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            var methods = target.GetType().GetMethods(flags).Where(m => (m.Name == call.method || m.Name == "set_" + call.method) && m.GetParameters().Length <= 1).ToList();
            MethodInfo chosen = null; object[] args = null;
            if (call.argument == null && hasValue)
            {
                chosen = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(argType));
                if (chosen != null) args = new[] { value };
            }
            if (chosen == null && call.argument != null)
                foreach (var m in methods.Where(m => m.GetParameters().Length == 1))
                    if (TryConvert(call.argument, m.GetParameters()[0].ParameterType, out object a)) { chosen = m; args = new[] { a }; break; }
            if (chosen == null) { chosen = methods.FirstOrDefault(m => m.GetParameters().Length == 0); args = null; }
            if (chosen == null) return false;
            try { chosen.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        static bool TryConvert(string s, Type t, out object value)
        {
            value = null;
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string) || t == typeof(object)) { value = s; return true; }
            if (t == typeof(int) && int.TryParse(s, NumberStyles.Integer, inv, out int i)) { value = i; return true; }
            if (t == typeof(float) && float.TryParse(s, NumberStyles.Float, inv, out float f)) { value = f; return true; }
            if (t == typeof(bool) && bool.TryParse(s, out bool b)) { value = b; return true; }
            if (t.IsEnum && Enum.GetNames(t).Any(n => string.Equals(n, s, StringComparison.OrdinalIgnoreCase))) { value = Enum.Parse(t, s, true); return true; }
            return false;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Runtime listeners can only be added here; Unity's UnityEvent also has RemoveListener and
        /// RemoveAllListeners.
        /// </summary>
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            InvokePersistent(null, null, false);
            foreach (var l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(typeof(T0), arg0, true);
            foreach (var l in listeners.ToArray()) l(arg0);
        }
    }
}
