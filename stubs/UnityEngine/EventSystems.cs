// Stand-in for UnityEngine.EventSystems: UIBehaviour, the EventSystem with its UI raycast and a small pointer input module, event data and handler interfaces.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public bool used { get; private set; }
        public void Use() { used = true; }
        /// <summary>
        /// In Unity this property reads and sets the event system's selected object; here it is a
        /// plain value that changes no selection.
        /// </summary>
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        public bool isValid { get { return gameObject != null; } }
        public void Clear() { this = default(RaycastResult); }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.LastOrDefault(); }
            set { if (value == null) return; systems.Remove(value); systems.Add(value); }
        }

        /// <summary>
        /// Unity's EventSystem.current is the first system in its list, and OnEnable there only
        /// appends, so the earliest enabled system stays current; here OnEnable moves each newly
        /// enabled system to the end, so it becomes current.
        /// </summary>
        protected override void OnEnable() { base.OnEnable(); current = this; }
        protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }

        // The UI raycast: active Graphics that are raycast targets, whose RectTransform's world rect holds
        // the point (screen and world points are the same here), not under a CanvasGroup that blocks raycasts; topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Unity's RaycastAll asks every active raycaster and finds nothing when there is none;
            // this stub needs no raycaster, tests every Graphic directly, never hits 2D or 3D
            // colliders and leaves distance at zero.
            raycastResults.Clear();
            Vector2 p = eventData.position;
            var corners = new Vector3[4];
            var hits = new List<(Graphic g, int order, List<int> path)>();
            var roots = Engine.Roots.ToList();
            foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled || !(g.transform is RectTransform rt) || !Graphic.BlocksRaycasts(g.transform)) continue;
                rt.GetWorldCorners(corners);
                float x0 = Mathf.Min(corners[0].x, corners[2].x), x1 = Mathf.Max(corners[0].x, corners[2].x);
                float y0 = Mathf.Min(corners[0].y, corners[2].y), y1 = Mathf.Max(corners[0].y, corners[2].y);
                if (p.x < x0 || p.x > x1 || p.y < y0 || p.y > y1) continue;
                var path = new List<int>();
                Transform t = g.transform;
                for (; t.parent != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
                path.Insert(0, roots.IndexOf(t.gameObject));
                Canvas canvas = g.canvas;
                hits.Add((g, canvas != null ? canvas.sortingOrder : 0, path));
            }
            hits.Sort((a, b) =>
            {
                if (a.order != b.order) return b.order.CompareTo(a.order);
                for (int i = 0; i < Mathf.Min(a.path.Count, b.path.Count); i++)
                    if (a.path[i] != b.path[i]) return b.path[i].CompareTo(a.path[i]);
                return b.path.Count.CompareTo(a.path.Count);
            });
            for (int i = 0; i < hits.Count; i++)
                raycastResults.Add(new RaycastResult { gameObject = hits[i].g.gameObject, index = i, depth = hits[i].path.Count, sortingOrder = hits[i].order, screenPosition = p, worldPosition = p });
        }

        // ---- a small pointer input module: the first touch drives enter/down/up/click/exit on the UI, as on a touch screen.
        PointerEventData pointer;
        bool wasPressed;

        /// <summary>
        /// In Unity, EventSystem hands its Update to the active input module; here the system reads
        /// only the first touch and sends enter, exit, down, up and click, with no drag, scroll,
        /// selection, submit or mouse handling.
        /// </summary>
        protected virtual void Update()
        {
            if (current != this) return;
            bool pressed = Input.touchCount > 0 && Input.touches[0].phase != TouchPhase.Ended && Input.touches[0].phase != TouchPhase.Canceled;
            bool released = Input.touchCount > 0 && !pressed;
            if (!pressed && !released && !wasPressed) return;
            Vector2 pos = Input.touchCount > 0 ? Input.touches[0].position : (pointer != null ? pointer.position : Vector2.zero);
            if (pointer == null) pointer = new PointerEventData(this);
            pointer.delta = pos - pointer.position;
            pointer.position = pos;
            var hits = new List<RaycastResult>();
            RaycastAll(pointer, hits);
            RaycastResult top = hits.FirstOrDefault();
            GameObject over = top.gameObject;
            pointer.pointerCurrentRaycast = top;

            if (pressed && !wasPressed)
            {
                SetHover(over);
                pointer.pressPosition = pos;
                pointer.pointerPressRaycast = top;
                pointer.rawPointerPress = over;
                pointer.eligibleForClick = true;
                pointer.clickTime = Time.unscaledTime;
                pointer.pointerPress = Execute<IPointerDownHandler>(over, h => h.OnPointerDown(pointer)) ?? Handler<IPointerClickHandler>(over);
                wasPressed = true;
            }
            else if (pressed)
                SetHover(over);
            if (!pressed && wasPressed)
            {
                GameObject press = pointer.pointerPress;
                if (press != null) ExecuteOn<IPointerUpHandler>(press, h => h.OnPointerUp(pointer));
                GameObject clickHandler = Handler<IPointerClickHandler>(over);
                if (press != null && pointer.eligibleForClick && clickHandler == press)
                {
                    pointer.clickCount = 1;
                    ExecuteOn<IPointerClickHandler>(press, h => h.OnPointerClick(pointer));
                }
                pointer.pointerPress = null; pointer.rawPointerPress = null; pointer.eligibleForClick = false;
                SetHover(null);
                wasPressed = false;
            }
        }

        void SetHover(GameObject over)
        {
            GameObject old = pointer.pointerEnter;
            if (old == over) return;
            var oldChain = Chain(old);
            var newChain = Chain(over);
            foreach (var g in oldChain.Where(g => !newChain.Contains(g))) ExecuteOn<IPointerExitHandler>(g, h => h.OnPointerExit(pointer));
            pointer.pointerEnter = over;
            foreach (var g in newChain.Where(g => !oldChain.Contains(g))) ExecuteOn<IPointerEnterHandler>(g, h => h.OnPointerEnter(pointer));
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }

        // The first object from go up its parents with an active handler of T.
        internal static GameObject Handler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (t.gameObject.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        internal static GameObject Execute<T>(GameObject go, System.Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject target = Handler<T>(go);
            if (target != null) ExecuteOn(target, call);
            return target;
        }

        internal static void ExecuteOn<T>(GameObject go, System.Action<T> call) where T : class, IEventSystemHandler
        {
            if (go == null) return;
            foreach (var h in go.GetComponents<T>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                try { call(h); } catch (System.Exception e) { Debug.LogException(e); }
            }
        }
    }
}
