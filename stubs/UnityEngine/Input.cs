// Stand-in for Unity's Input (touches, keys, mouse fed by the player program) and Physics2D point and
// circle casts against the colliders' bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();
        public static Touch[] touches { get { return current; } }
        public static int touchCount { get { return current.Length; } }
        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key) || keysDown.Contains(key); }
        /// <summary>
        /// The mouse queries read only the fed touch and answer only for button 0, so right and
        /// middle buttons are never pressed; Unity's versions report the mouse's own buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && current.Any(t => t.phase == TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && current.Any(t => t.phase == TouchPhase.Ended); }
        public static bool GetMouseButton(int button) { return button == 0 && current.Length > 0; }

        /// <summary>The player program's side: the touch and keys seen during the next frame.</summary>
        public static void Feed(Touch? touch, KeyCode? key)
        {
            current = touch.HasValue ? new[] { touch.Value } : new Touch[0];
            if (touch.HasValue) mousePosition = touch.Value.position;
            keysDown.Clear();
            if (key.HasValue) keysDown.Add(key.Value);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }
        public bool OverlapPoint(Vector2 point) { Bounds b = bounds; return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds
        {
            get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0)); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get { float r = radius * Mathf.Abs(transform.lossyScale.x); return new Bounds(transform.TransformPoint(offset), new Vector3(2 * r, 2 * r, 0)); }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity) { return CircleCast(origin, 0f, direction, distance); }
        /// <summary>
        /// Direction and distance are ignored: a hit is any enabled collider whose bounds, grown by
        /// the radius, hold the origin, taking the nearest bounds centre, and the hit point is the
        /// origin itself; Unity sweeps along the direction up to the distance and reports the
        /// contact point.
        /// </summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity)
        {
            var hits = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && Near(c.bounds, origin, radius));
            Collider2D best = hits.OrderBy(c => ((Vector2)c.bounds.center - origin).sqrMagnitude).FirstOrDefault();
            return new RaycastHit2D { collider = best, point = origin };
        }
        static bool Near(Bounds b, Vector2 p, float r) { return p.x >= b.min.x - r && p.x <= b.max.x + r && p.y >= b.min.y - r && p.y <= b.max.y + r; }
    }
}
