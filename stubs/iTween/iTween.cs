// Stand-in for the iTween animation library (global class iTween): tweens that run over frames as a component on the target.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens a GameObject's position, scale, rotation or a plain value over frames. Each static call
/// lowercases the argument keys, turns int, long and double values into float, and adds an iTween
/// component to the target. That component's Update waits out the delay, starts, applies an eased
/// percentage each frame, and at the end applies the final value, sends oncomplete and destroys
/// itself.
/// </summary>
public class iTween : MonoBehaviour
{
    public bool isRunning;
    string type, method;

    Hashtable args;
    float time = 1f, delay, runningTime, percentage;
    bool started, disposed, movedToEnd;
    Func<float, float> ease;
    Vector3 from3, to3, last3;
    Color fromColor, toColor;
    Vector3[] path;
    object fromValue;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0) { Debug.LogError("iTween Error: Hash requires an even number of arguments!"); return null; }
        for (int i = 0; i < args.Length - 1; i += 2) table.Add(args[i], args[i + 1]);
        return table;
    }

    public static void Init(GameObject target) { MoveBy(target, Vector3.zero, 0f); }
    public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
    public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch", "scale"); }
    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, "punch", "rotation"); }
    public static void PunchRotation(GameObject target, Vector3 amount, float time) { PunchRotation(target, Hash("amount", amount, "time", time)); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }
    public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }

    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
    }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        if (target == null || args == null) return;
        var clean = new Hashtable();
        foreach (DictionaryEntry e in args)
        {
            object v = e.Value;
            if (v is int i) v = (float)i; else if (v is double d) v = (float)d; else if (v is long l) v = (float)l;
            clean[e.Key.ToString().ToLowerInvariant()] = v;
        }
        target.AddComponent<iTween>().Setup(clean, type, method);
    }

    void Setup(Hashtable a, string t, string m)
    {
        // Only time, delay and easetype are read here. In this stub, keys that the iTween library
        // also accepts, such as speed, looptype, islocal or ignoretimescale, are ignored, so every
        // tween runs once over scaled time.
        args = a; type = t; method = m;
        if (a["time"] is float tm) time = tm; else if (t == "punch" || t == "shake") time = 1f;
        if (a["delay"] is float dl) delay = dl;
        ease = GetEase(a["easetype"] as string ?? (a["easetype"] != null ? a["easetype"].ToString() : null));
    }

    // Driven by the engine's Update: waits out the delay, starts, applies each frame, completes at the end of time.
    void Update()
    {
        if (disposed || args == null) return;
        float dt = Time.deltaTime;
        if (!started)
        {
            if (delay > 0f) { delay -= dt; if (delay > 0f) return; }
            TweenStart();
            if (disposed) return;
        }
        if (percentage < 1f && time > 0f)
        {
            Apply(percentage);
            if (disposed) return;
            runningTime += dt;
            percentage = runningTime / time;
        }
        else TweenComplete();
    }

    void TweenStart()
    {
        started = true;
        if (type != "value") ConflictCheck();
        if (disposed) return;
        Transform tr = transform;
        switch (type + "." + method)
        {
            case "value.to":
                fromValue = args["from"];
                if (fromValue is Color fc) { fromColor = fc; toColor = args["to"] is Color tc ? tc : fc; }
                else if (fromValue is Vector3 fv) { from3 = fv; to3 = args["to"] is Vector3 tv ? tv : fv; }
                else if (fromValue is Vector2 f2) { from3 = f2; to3 = args["to"] is Vector2 t2 ? (Vector3)t2 : (Vector3)f2; }
                else { from3 = new Vector3(ToFloat(fromValue), 0, 0); to3 = new Vector3(ToFloat(args["to"]), 0, 0); fromValue = 0f; }
                break;
            case "move.to":
                from3 = tr.position;
                if (args["path"] != null) path = BuildPath(args["path"], from3);
                else { to3 = Target(args["position"], from3, true); }
                break;
            case "move.by":
            case "move.add":
                from3 = last3 = Vector3.zero;
                to3 = args["amount"] is Vector3 am ? am : Vector3.zero;
                break;
            case "scale.to":
                from3 = tr.localScale;
                to3 = Target(args["scale"], from3, false);
                break;
            case "punch.scale":
                from3 = tr.localScale; last3 = Vector3.zero;
                to3 = args["amount"] is Vector3 ps ? ps : Vector3.zero;
                break;
            case "punch.rotation":
            case "shake.position":
                from3 = tr.position; last3 = Vector3.zero;
                to3 = args["amount"] is Vector3 pr ? pr : Vector3.zero;
                break;
        }
        if (method == "to" && type != "value" && path == null)
        {
            if (args.ContainsKey("x")) to3.x = ToFloat(args["x"]);
            if (args.ContainsKey("y")) to3.y = ToFloat(args["y"]);
            if (args.ContainsKey("z")) to3.z = ToFloat(args["z"]);
        }
        isRunning = true;
    }

    Vector3 Target(object v, Vector3 current, bool position)
    {
        if (v is Vector3 p) return p;
        if (v is Transform t) return position ? t.position : t.localScale;
        return current;
    }

    void Apply(float p)
    {
        Transform tr = transform;
        float e = ease(p);
        switch (type + "." + method)
        {
            case "value.to":
                object value;
                if (fromValue is Color) value = new Color(fromColor.r + (toColor.r - fromColor.r) * e, fromColor.g + (toColor.g - fromColor.g) * e, fromColor.b + (toColor.b - fromColor.b) * e, fromColor.a + (toColor.a - fromColor.a) * e);
                else if (fromValue is Vector3) value = Vector3.LerpUnclamped(from3, to3, e);
                else if (fromValue is Vector2) value = (Vector2)Vector3.LerpUnclamped(from3, to3, e);
                else value = from3.x + (to3.x - from3.x) * e;
                CallBack("onupdate", value);
                return;
            case "move.to":
                Vector3 pos = path != null ? Interp(path, Mathf.Clamp01(e)) : Vector3.LerpUnclamped(from3, to3, e);
                tr.position = pos;
                break;
            case "move.by":
            case "move.add":
                Vector3 cur = Vector3.LerpUnclamped(from3, to3, e);
                tr.Translate(cur - last3);
                last3 = cur;
                break;
            case "scale.to":
                tr.localScale = Vector3.LerpUnclamped(from3, to3, e);
                break;
            case "punch.scale":
                tr.localScale = from3 + Punch(to3, p);
                break;
            case "punch.rotation":
                Vector3 rot = Punch(to3, p);
                tr.Rotate(rot - last3);
                last3 = rot;
                break;
            case "shake.position":
                float k = 1f - p;
                Vector3 off = p >= 1f ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-to3.x * k, to3.x * k), UnityEngine.Random.Range(-to3.y * k, to3.y * k), UnityEngine.Random.Range(-to3.z * k, to3.z * k));
                tr.position = from3 + off;
                break;
        }
        CallBack("onupdate", args["onupdateparams"]);
    }

    void TweenComplete()
    {
        isRunning = false;
        percentage = 1f;
        if (!movedToEnd) { movedToEnd = true; Apply(1f); }
        if (disposed) return;
        CallBack("oncomplete", args["oncompleteparams"]);
        Dispose();
    }

    void CallBack(string key, object param)
    {
        // This stub only ever sends onupdate and oncomplete; the library's onstart callback is
        // never fired.
        if (disposed || !(args[key] is string name) || string.IsNullOrEmpty(name)) return;
        GameObject target = args[key + "target"] as GameObject ?? gameObject;
        if (target == null) return;
        if (param == null) target.SendMessage(name, SendMessageOptions.DontRequireReceiver);
        else target.SendMessage(name, param, SendMessageOptions.DontRequireReceiver);
    }

    void Dispose()
    {
        if (disposed) return;
        disposed = true; isRunning = false;
        Destroy(this);
    }

    // A new tween of the same kind replaces a running one, unless both were given identical arguments (then the new one goes).
    void ConflictCheck()
    {
        foreach (iTween other in gameObject.GetComponents<iTween>())
        {
            if (other == this || other.disposed || !other.isRunning || other.type != type || other.method != method) continue;
            bool same = other.args.Count == args.Count;
            if (same) foreach (DictionaryEntry e in args) if (!other.args.ContainsKey(e.Key) || !Equals(other.args[e.Key], e.Value)) { same = false; break; }
            if (same) { Dispose(); return; }
            other.Dispose();
        }
    }

    static float ToFloat(object v) { return v is float f ? f : v == null ? 0f : Convert.ToSingle(v); }

    static Vector3 Punch(Vector3 amount, float p)
    {
        return new Vector3(Punch1(amount.x, p), Punch1(amount.y, p), Punch1(amount.z, p));
    }

    static float Punch1(float amplitude, float t)
    {
        if (amplitude == 0f || t <= 0f || t >= 1f) return 0f;
        const float period = 0.3f;
        return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / period);
    }

    // Catmull-Rom control points: the current position is prepended when "movetopath" (default true) and it differs from the first point.
    Vector3[] BuildPath(object p, Vector3 current)
    {
        var pts = new List<Vector3>();
        if (p is Vector3[] v) pts.AddRange(v);
        else if (p is Transform[] ts) foreach (Transform t in ts) pts.Add(t.position);
        if (pts.Count == 0) pts.Add(current);
        bool moveToPath = !(args["movetopath"] is bool b) || b;
        if (moveToPath && current != pts[0]) pts.Insert(0, current);
        if (pts.Count == 1) pts.Add(pts[0]);
        int n = pts.Count;
        pts.Insert(0, pts[0] + (pts[0] - pts[1]));
        pts.Add(pts[n] + (pts[n] - pts[n - 1]));
        if (pts[1] == pts[n]) { pts[0] = pts[n - 1]; pts[n + 1] = pts[2]; }
        return pts.ToArray();
    }

    static Vector3 Interp(Vector3[] pts, float t)
    {
        int sections = pts.Length - 3;
        int i = Math.Min((int)Math.Floor(t * sections), sections - 1);
        float u = t * sections - i;
        Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
    }

    static Func<float, float> GetEase(string name)
    {
        // Names are matched without regard to case, but this stub knows only four easetypes. Any
        // other name the iTween library defines, such as easeInOutSine, logs a warning and falls
        // back to easeOutExpo, which is also the library's default.
        if (name != null && Eases.TryGetValue(name, out var f)) return f;
        if (name != null) Debug.LogWarning("iTween: unknown easetype " + name + ", using easeOutExpo");
        return Eases["easeOutExpo"];
    }

    const float BackS = 1.70158f;
    static float P(float x, float y) { return Mathf.Pow(x, y); }

    static readonly Dictionary<string, Func<float, float>> Eases = new Dictionary<string, Func<float, float>>(StringComparer.OrdinalIgnoreCase)
    {
        ["linear"] = t => t,
        ["easeOutExpo"] = t => t >= 1f ? 1f : 1f - P(2f, -10f * t),
        ["easeInCirc"] = t => 1f - Mathf.Sqrt(Math.Max(0f, 1f - t * t)),
        ["easeOutBack"] = t => 1f + (BackS + 1f) * P(t - 1f, 3f) + BackS * P(t - 1f, 2f),
    };
}
