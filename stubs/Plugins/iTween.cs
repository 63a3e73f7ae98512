// Stand-in for the iTween animation plugin: each call adds an iTween component that moves,
// scales, punches, shakes or runs a value in game time with the named easing, calls its
// onupdate/oncomplete methods by SendMessage, and removes itself when done (unless it loops).
// Argument names are case-insensitive; numbers may be of any numeric type.
using System;
using System.Collections;
using UnityEngine;

[UnityEngine.AddedWhileRunning]
public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInSine }
    public enum LoopType { none, loop, pingPong }

    enum Kind { MoveTo, MoveBy, ScaleTo, PunchPosition, PunchScale, ShakePosition, ValueTo }

    /// <summary>False pauses the tween.</summary>
    public bool isRunning;

    /// <summary>
    /// Seeded, so shakes repeat from run to run; the public iTween draws them from
    /// UnityEngine.Random.
    /// </summary>
    static readonly System.Random shakeRandom = new System.Random(0);
    Kind kind;
    Hashtable args;
    float time, elapsed, lastEased;
    EaseType ease;
    LoopType loop;
    bool islocal, backward;
    Space space;
    Vector3 from, to;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(StringComparer.OrdinalIgnoreCase);
        // An odd count of arguments drops the last one here; the public iTween logs an error and
        // returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakePosition); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ValueTo); }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        // No "delay", "speed", "ignoretimescale" or "onstart" is read: a tween starts at once, is
        // timed by "time" and scaled deltaTime, and calls nothing at its start; the public iTween
        // honours all four.
        t.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        // An easetype or looptype given as a name string fails this cast; the public iTween parses
        // names.
        t.ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
        t.loop = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
        t.islocal = args.Contains("islocal") && (bool)args["islocal"];
        t.space = args.Contains("space") ? (Space)args["space"] : Space.Self;
        var tr = target.transform;
        switch (kind)
        {
            case Kind.MoveTo: t.from = t.islocal ? tr.localPosition : tr.position; t.to = t.Vector(t.from); break;
            case Kind.ScaleTo: t.from = tr.localScale; t.to = t.Vector(t.from); break;
            case Kind.PunchScale: t.from = tr.localScale; t.to = t.Vector(Vector3.zero); break;
            case Kind.PunchPosition: t.from = tr.localPosition; t.to = t.Vector(Vector3.zero); break;
            case Kind.ShakePosition: t.from = t.islocal ? tr.localPosition : tr.position; t.to = t.Vector(Vector3.zero); break;
            case Kind.MoveBy: t.to = t.Vector(Vector3.zero); break;
        }
        t.isRunning = true;
    }

    /// <summary>The "amount" vector, or the "x", "y", "z" values over the given ones.</summary>
    Vector3 Vector(Vector3 v)
    {
        if (args.Contains("amount")) return (Vector3)args["amount"];
        if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    void Update()
    {
        if (!isRunning) return;
        elapsed += Time.deltaTime;
        float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(backward ? 1f - p : p);
        if (p < 1f) return;
        if (loop == LoopType.none)
        {
            isRunning = false;
            Destroy(this);
            Call("oncomplete", args["oncompleteparams"]);
            return;
        }
        elapsed = 0f;
        if (loop == LoopType.pingPong) backward = !backward;
        else lastEased = 0f;
    }

    void Apply(float p)
    {
        var tr = transform;
        float e = Ease(p);
        switch (kind)
        {
            case Kind.MoveTo: if (islocal) tr.localPosition = Vector3.LerpUnclamped(from, to, e); else tr.position = Vector3.LerpUnclamped(from, to, e); break;
            case Kind.MoveBy: tr.Translate(to * (e - lastEased), space); lastEased = e; break;
            case Kind.ScaleTo: tr.localScale = Vector3.LerpUnclamped(from, to, e); break;
            case Kind.PunchScale: tr.localScale = from + to * Punch(p); break;
            case Kind.PunchPosition: tr.localPosition = from + to * Punch(p); break;
            case Kind.ShakePosition:
                var shake = p < 1f ? Vector3.Scale(to, new Vector3(Random11(), Random11(), Random11())) * (1f - p) : Vector3.zero;
                if (islocal) tr.localPosition = from + shake; else tr.position = from + shake;
                break;
        }
        Call("onupdate", kind == Kind.ValueTo ? Value(e) : args["onupdateparams"]);
    }

    object Value(float e)
    {
        object a = args["from"], b = args["to"];
        if (a is Color ca) return Color.Lerp(ca, (Color)b, e);
        if (a is Vector3 va) return Vector3.LerpUnclamped(va, (Vector3)b, e);
        // Anything but Color or Vector3 goes through Convert.ToSingle, so the Vector2 and Rect
        // values that the public ValueTo tweens fail here.
        return Mathf.LerpUnclamped(Convert.ToSingle(a), Convert.ToSingle(b), e);
    }

    void Call(string key, object value)
    {
        var method = args[key] as string;
        if (string.IsNullOrEmpty(method)) return;
        var target = args[key + "target"] as GameObject ?? gameObject;
        target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }

    static float Random11() { return (float)(shakeRandom.NextDouble() * 2.0 - 1.0); }

    /// <summary>A shake back and forth that dies away: 0 at the start and at the end.</summary>
    static float Punch(float p) { return p >= 1f ? 0f : Mathf.Sin(p * Mathf.PI * 6f) * (1f - p); }

    float Ease(float p)
    {
        switch (ease)
        {
            case EaseType.easeInQuad: return p * p;
            case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
            case EaseType.easeInCubic: return p * p * p;
            case EaseType.easeOutCubic: return 1f - (1f - p) * (1f - p) * (1f - p);
            case EaseType.easeInOutCubic: return p < 0.5f ? 4f * p * p * p : 1f - 4f * (1f - p) * (1f - p) * (1f - p);
            case EaseType.easeInSine: return 1f - Mathf.Cos(p * Mathf.PI / 2f);
            default: return p;
        }
    }
}
