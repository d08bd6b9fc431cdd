// Stand-in for the LeanTween tweening library (LeanTween, LTDescr, LTSeq, LeanTweenType): tweens stepped on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInSine, easeOutSine, easeInOutSine, easeOutBack, punch
}

/// <summary>One tween: what it drives, its timing, its ease and its callbacks.</summary>
public class LTDescr
{
    internal enum Kind { Value, Move, Scale, Delay }

    static int lastId;
    /// <summary>
    /// Ids here simply count up from 1 across all tweens and are never reused, whereas LeanTween's
    /// own uniqueId packs a pool slot and a reuse counter into one int.
    /// </summary>
    public readonly int uniqueId = ++lastId;

    internal Kind kind;
    internal GameObject target;
    internal bool hasTarget;
    internal readonly float[] from = new float[4], to = new float[4];
    internal bool fromCaptured;
    internal float time, delay, passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal int loopsLeft;          // -1 endless ping-pong, 0 none
    internal bool reversed, ignoreTimeScale, done;
    internal Action<float> onUpdateFloat;
    internal Action<Vector3> onUpdateVector3;
    internal Action<Color> onUpdateColor;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setEasePunch() { ease = LeanTweenType.punch; return this; }
    public LTDescr setLoopPingPong() { loopsLeft = -1; return this; }
    public LTDescr setOnUpdate(Action<float> action) { onUpdateFloat = action; return this; }
    public LTDescr setOnUpdate(Action<Color> action) { onUpdateColor = action; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }

    /// <summary>Runs the completion callback now (the tween itself is left as it is).</summary>
    public void callOnCompletes()
    {
        if (onComplete != null) LeanTween.Guard(onComplete);
    }

    internal void Set(float[] a, Vector3 v) { a[0] = v.x; a[1] = v.y; a[2] = v.z; a[3] = 0; }
    internal void Set(float[] a, Color c) { a[0] = c.r; a[1] = c.g; a[2] = c.b; a[3] = c.a; }

    /// <summary>Advances by dt; returns true when the tween has ended.</summary>
    internal bool Step(float dt)
    {
        if (delay > 0)
        {
            delay -= dt;
            if (delay > 0) return false;
            dt = -delay;
            delay = 0;
        }
        if (!fromCaptured)
        {
            fromCaptured = true;
            if (kind == Kind.Move) Set(from, target.transform.position);
            else if (kind == Kind.Scale) Set(from, target.transform.localScale);
        }
        passed += dt;
        float ratio = time > 0 ? Mathf.Clamp01(passed / time) : 1f;
        Apply(Ease(reversed ? 1f - ratio : ratio));
        if (ratio < 1f) return false;
        if (loopsLeft != 0 && kind != Kind.Delay)
        {
            if (loopsLeft > 0) loopsLeft--;
            reversed = !reversed;
            passed = 0;
            return false;
        }
        return true;
    }

    float Ease(float t)
    {
        const float c1 = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeOutBack: { float u = t - 1f; return 1f + (c1 + 1f) * u * u * u + c1 * u * u; }
            // A damped shake: out to the target and back to the start value.
            case LeanTweenType.punch: return Mathf.Sin(t * Mathf.PI * 4.5f) * (1f - t) * (1f - t);
            default: return t;
        }
    }

    void Apply(float e)
    {
        if (kind == Kind.Delay) return;
        float[] v = new float[4];
        for (int i = 0; i < 4; i++) v[i] = from[i] + (to[i] - from[i]) * e;
        var v3 = new Vector3(v[0], v[1], v[2]);
        if (kind == Kind.Move) target.transform.position = v3;
        else if (kind == Kind.Scale) target.transform.localScale = v3;
        try
        {
            if (onUpdateFloat != null) onUpdateFloat(v[0]);
            if (onUpdateVector3 != null) onUpdateVector3(v3);
            if (onUpdateColor != null) onUpdateColor(new Color(v[0], v[1], v[2], v[3]));
        }
        catch (Exception ex)
        {
            // A failing update callback is reported once and dropped; the tween still ends normally.
            LeanTween.LogException(ex);
            onUpdateFloat = null; onUpdateVector3 = null; onUpdateColor = null;
        }
    }
}

/// <summary>A chain of tweens, pauses and actions, each starting when the one before has ended.</summary>
public class LTSeq
{
    static int lastId;
    public readonly int id = ++lastId;
    float totalDelay;

    public LTSeq append(float delay) { totalDelay += delay; return this; }

    public LTSeq append(Action callback)
    {
        LeanTween.delayedCall(totalDelay, callback);
        return this;
    }

    public LTSeq append(LTDescr tween)
    {
        tween.delay += totalDelay;
        totalDelay = tween.delay + tween.time;
        return this;
    }
}

/// <summary>Static tween API; one hidden component drives every tween from its Update.</summary>
public class LeanTween : MonoBehaviour
{
    static LeanTween driver;
    /// <summary>
    /// This list grows without bound, whereas LeanTween's init fixes a maximum number of
    /// simultaneous tweens and reports an error past it.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static void init()
    {
        if (driver != null) return;
        var go = new GameObject("~LeanTween");
        go.hideFlags = HideFlags.HideAndDontSave;
        DontDestroyOnLoad(go);
        driver = go.AddComponent<LeanTween>();
    }

    static LTDescr Add(LTDescr.Kind kind, GameObject target, float time)
    {
        init();
        var d = new LTDescr { kind = kind, target = target, hasTarget = target != null, time = time };
        if (kind == LTDescr.Kind.Value || kind == LTDescr.Kind.Delay) d.fromCaptured = true;
        tweens.Add(d);
        return d;
    }

    static LTDescr FloatValue(GameObject go, float from, float to, float time)
    {
        var d = Add(LTDescr.Kind.Value, go, time);
        d.from[0] = from;
        d.to[0] = to;
        return d;
    }

    public static LTDescr value(float from, float to, float time) { return FloatValue(null, from, to, time); }
    public static LTDescr value(GameObject go, float from, float to, float time) { return FloatValue(go, from, to, time); }

    public static LTDescr value(GameObject go, Color from, Color to, float time)
    {
        var d = Add(LTDescr.Kind.Value, go, time);
        d.Set(d.from, from);
        d.Set(d.to, to);
        return d;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        var d = Add(LTDescr.Kind.Move, go, time);
        d.Set(d.to, to);
        return d;
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        var d = Add(LTDescr.Kind.Scale, go, time);
        d.Set(d.to, to);
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) { return delayedCall(null, delayTime, callback); }

    public static LTDescr delayedCall(GameObject go, float delayTime, Action callback)
    {
        return Add(LTDescr.Kind.Delay, go, delayTime).setOnComplete(callback);
    }

    public static LTSeq sequence(bool initSequence = true) { init(); return new LTSeq(); }

    public static void cancel(GameObject go, bool callOnComplete = false)
    {
        foreach (var d in tweens.ToArray())
            if (!d.done && d.hasTarget && d.target == go) End(d, callOnComplete);
    }

    public static void cancel(int uniqueId, bool callOnComplete = false)
    {
        var d = tweens.Find(t => t.uniqueId == uniqueId && !t.done);
        if (d != null) End(d, callOnComplete);
    }

    public static void cancelAll(bool callComplete = false)
    {
        foreach (var d in tweens.ToArray())
            if (!d.done) End(d, callComplete);
    }

    static void End(LTDescr d, bool callOnComplete)
    {
        d.done = true;
        tweens.Remove(d);
        if (callOnComplete && d.onComplete != null) Guard(d.onComplete);
    }

    internal static void Guard(Action action)
    {
        try { action(); }
        catch (Exception e) { LogException(e); }
    }

    internal static void LogException(Exception e)
    {
        string[] stack = (e.StackTrace ?? string.Empty).Split('\n');
        Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", stack, 0, Math.Min(3, stack.Length)));
    }

    void Update()
    {
        if (driver != this) return;
        foreach (var d in tweens.ToArray())
        {
            if (d.done) continue;
            if (d.hasTarget && d.target == null) { d.done = true; tweens.Remove(d); continue; }
            bool ended;
            // A tween whose step throws is logged with Debug.Log (type, message and at most three
            // stack lines) and then ended with its completion callback run; LeanTween itself has
            // no such catch, so the exception leaves its update loop and the remaining tweens are
            // not stepped that frame.
            try { ended = d.Step(d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
            catch (Exception e) { LogException(e); ended = true; }
            if (ended && !d.done) End(d, true);
        }
    }
}
