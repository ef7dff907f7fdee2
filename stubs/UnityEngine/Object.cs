// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return instanceId; }

        internal Object ShallowCopy() { var c = (Object)MemberwiseClone(); typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, ++nextId); return c; }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Engine.Clone(original, null);
            Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = target is GameObject g ? g.transform : (target as Component)?.transform;
            // Any object in a hierarchy marks its root as kept here, while Unity only accepts root
            // objects or their components and logs a warning otherwise.
            if (t != null) t.root.gameObject.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type, false).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T), false).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjects(type, false).ToArray(); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object, unlike Unity, which sends Awake and OnEnable to the new
        /// instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool keep;
        internal bool isAsset;
        internal int sceneId;
        string objectTag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool rect, bool asset = false)
        {
            this.name = name;
            isAsset = asset;
            Transform t = rect ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            if (!asset) Engine.AddRoot(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws for a tag that is not defined.
        /// </summary>
        public string tag { get { return objectTag; } set { objectTag = value; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy { get { return activeFlag && !destroyed && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string t) { return objectTag == t; }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(Engine.SceneName(sceneId)); } }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            // Every ancestor is searched whether active or not, while Unity's parameterless
            // GetComponentInParent skips components on inactive GameObjects.
            for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                received = true;
                Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject Find(string name) { return Engine.Find(name); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that is not defined simply matches nothing and gives an empty array in this stub,
        /// unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.AllObjects(false).Where(g => g.CompareTag(tag)).ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && go != null && go.activeInHierarchy && mb.awoken)
                    Engine.Invoke(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
    }
}
