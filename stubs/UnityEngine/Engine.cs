// Stand-in for the Unity player loop: the objects of the loaded scenes, the MonoBehaviour lifecycle in
// Unity's order, coroutines, deferred destruction, scene loading and the frame clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<(string scene, AsyncOperation op)> pendingLoads = new List<(string, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
        static int sceneCounter;
        internal static int currentScene;
        public static bool QuitRequested { get; internal set; }
        public static long FrameCount { get; private set; }

        internal static string SceneName(int id) { return sceneNames.TryGetValue(id, out var n) ? n : ""; }
        public static string ActiveSceneName { get { return SceneName(currentScene); } }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) { roots.Add(go); if (go.sceneId == 0) go.sceneId = currentScene; } }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        public static IEnumerable<GameObject> Roots { get { return roots.Where(r => !r.destroyed).ToArray(); } }

        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            var result = new List<GameObject>();
            foreach (var r in roots.ToArray()) Walk(r.transform, includeInactive, result);
            return result;
        }
        static void Walk(Transform t, bool includeInactive, List<GameObject> result)
        {
            if (t.destroyed || (!includeInactive && !t.gameObject.activeInHierarchy)) return;
            result.Add(t.gameObject);
            foreach (var c in t.children.ToArray()) Walk(c, includeInactive, result);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in AllObjects(includeInactive))
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
            }
        }

        internal static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            if (parts.Length == 2)
            {
                foreach (var r in roots.ToArray())
                    if (r.name == parts[0] && r.activeInHierarchy) { Transform t = r.transform.Find(parts[1]); if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
                return null;
            }
            return AllObjects(false).FirstOrDefault(g => g.name == path);
        }

        // ---- reflection dispatch of messages
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (!methods.TryGetValue(key, out var found))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                methods[key] = found;
            }
            return found;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                var ps = m.GetParameters();
                if (ps.Length == 1 && (args == null || args.Length == 0)) args = new object[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
                return m.Invoke(target, ps.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static object Invoke(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return null;
            return Call(mb, m, null);
        }

        // ---- lifecycle
        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            behaviours.Add(mb);
            Invoke(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable");
            mb.startPending = true;
        }

        internal static void AwakenTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) Awaken(c);
            foreach (Transform child in go.transform) AwakenTree(child.gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy != wasActive) Propagate(go, wasActive);
        }

        static void Propagate(GameObject g, bool before)
        {
            bool now = g.activeInHierarchy;
            if (now == before) return;
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                if (now) { if (!mb.awoken) Awaken(mb); else if (mb.enabled) Invoke(mb, "OnEnable"); }
                else if (mb.awoken) { if (mb.enabled) Invoke(mb, "OnDisable"); mb.StopAllCoroutines(); }
            }
            foreach (Transform child in g.transform) Propagate(child.gameObject, before && child.gameObject.activeSelf);
        }

        static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            Walk(go.transform, true, list);
            return list;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            destroyQueue.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var g in Subtree(go).AsEnumerable().Reverse())
                {
                    foreach (var c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                }
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>
        /// Unity refuses to destroy a Transform and logs an error; here a Transform that reaches
        /// this method is marked destroyed like any other component, and its GameObject stays in
        /// place.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (mb.enabled && mb.gameObject.activeInHierarchy) Invoke(mb, "OnDisable");
                mb.StopAllCoroutines();
                Invoke(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- cloning (Instantiate)
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject g) return CloneTree(g, parent);
            if (original is Component c)
            {
                GameObject copy = CloneTree(c.gameObject, parent);
                // When the copied GameObject holds several components of the original's type, this
                // returns the first of them, whereas Unity's Instantiate returns the copy of the
                // very component that was passed in.
                return copy.GetComponent(c.GetType());
            }
            return original.ShallowCopy();
        }

        static GameObject CloneTree(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(original, map);
            foreach (var pair in map)
                if (pair.Value is Component comp && !(comp is Transform)) Remap(comp, map);
            copy.name = original.name + "(Clone)";
            RemoveRoot(copy);
            copy.transform.parentTransform = null;
            copy.sceneId = currentScene;
            if (parent != null) { copy.transform.parentTransform = parent; parent.children.Add(copy.transform); }
            else AddRoot(copy);
            AwakenTree(copy);
            return copy;
        }

        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, true);
            go.tag = src.tag; go.layer = src.layer; go.activeFlag = src.activeFlag;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr && t is RectTransform tr) { tr.sizeDelta = sr.sizeDelta; tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax; tr.pivot = sr.pivot; tr.offsetMin = sr.offsetMin; tr.offsetMax = sr.offsetMax; }
            map[st] = t;
            foreach (var c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                var cc = (Component)c.ShallowCopy();
                cc.gameObject = go;
                if (cc is MonoBehaviour mb)
                {
                    mb.awoken = mb.started = mb.startPending = false;
                    typeof(MonoBehaviour).GetField("coroutines", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mb, new List<Coroutine>());
                }
                go.components.Add(cc);
                map[c] = cc;
            }
            go.isAsset = false;
            foreach (Transform child in st)
            {
                GameObject cg = CopyObjects(child.gameObject, map);
                cg.transform.parentTransform = t;
                t.children.Add(cg.transform);
            }
            return go;
        }

        static void Remap(Component comp, Dictionary<Object, Object> map)
        {
            for (Type type = comp.GetType(); type != null && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(comp);
                    if (v is Object o && map.TryGetValue(o, out var m)) f.SetValue(comp, m);
                    else if (v is Array arr && !f.FieldType.GetElementType().IsValueType)
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out var me)) na.SetValue(me, i);
                        f.SetValue(comp, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && !(v is Array) && f.FieldType.IsGenericType)
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out var me) ? me : e);
                        f.SetValue(comp, nl);
                    }
                }
        }

        // ---- scenes
        internal static AsyncOperation QueueLoad(string scene)
        {
            var op = new AsyncOperation();
            pendingLoads.Add((scene, op));
            return op;
        }

        public static void LoadScene(string scene)
        {
            foreach (var r in roots.ToArray()) if (!r.keep) DestroyNow(r);
            currentScene = ++sceneCounter;
            sceneNames[currentScene] = scene;
            SceneLoader.Load(scene);
        }

        // ---- the frame
        public static event Action BeforeUpdate;
        public static event Action AfterUpdate;

        /// <summary>
        /// Unlike Unity's player loop, a frame here never sends FixedUpdate, OnGUI or any trigger
        /// or collision message, and it has no physics or rendering step.
        /// </summary>
        public static void Frame()
        {
            if (pendingLoads.Count > 0)
            {
                var load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadScene(load.scene);
                load.op.progress = 1f;
                load.op.isDone = true;
            }
            BeforeUpdate?.Invoke();
            foreach (var mb in behaviours.ToArray())
                if (mb.startPending && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.startPending = false; mb.started = true;
                    object r = Invoke(mb, "Start");
                    if (r is IEnumerator e && !mb.destroyed) mb.StartCoroutine(e);
                }
            Run("Update");
            foreach (var mb in behaviours.ToArray())
                foreach (var c in mb.coroutines.ToArray()) if (c.Ready) c.Step();
            Run("LateUpdate");
            foreach (var mb in behaviours.ToArray())
                foreach (var c in mb.coroutines.ToArray()) if (c.endOfFrame && !c.done) c.Step();
            AfterUpdate?.Invoke();
            foreach (var d in destroyQueue.ToArray())
                if (d.at <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            Time.EndFrame();
            FrameCount++;
        }

        static void Run(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Invoke(mb, message);
        }

        public static void RunSeconds(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Forgets every object and the clock: a fresh start (the tests use it between runs).</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray()) DestroyNow(r);
            roots.Clear(); behaviours.Clear(); destroyQueue.Clear(); pendingLoads.Clear();
            QuitRequested = false;
            Time.Reset();
            PlayerPrefs.Reload();
        }
    }
}
