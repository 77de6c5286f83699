// Stand-in for LeanTween (a tweening plug-in): move, moveLocal, rotate, scale and value tweens run
// over simulated time, stepped each frame by Time.deltaTime (Time.unscaledDeltaTime with
// setIgnoreTimeScale(true)) from one hidden runner object, made on first use and kept across scene
// loads. A tween takes its start value when it starts (after its delay), lands on its end value,
// then calls its completion. A tween whose GameObject is destroyed is dropped; cancel drops a
// GameObject's tweens without completing them.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeInCubic, easeInOutCubic }

public class LTDescr
{
    internal GameObject target;
    internal Func<Vector3> getter;
    internal Action<Vector3> setter;
    internal Vector3 from, to;
    internal float time, delay, passed;
    internal bool started, done, ignoreTimeScale;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action onStart, onComplete;

    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setOnStart(Action action) { onStart = action; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    public LTDescr setIgnoreTimeScale(bool ignore) { ignoreTimeScale = ignore; return this; }

    // False once the tween is over (or its object gone).
    internal bool Step(float dt)
    {
        if (target == null) return false;
        if (delay > 0) { delay -= dt; if (delay > 0) return true; dt = -delay; delay = 0; }
        if (!started) { started = true; if (getter != null) from = getter(); if (onStart != null) onStart(); }
        passed += dt;
        float t = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
        setter(from + (to - from) * Ease(t));
        if (t < 1) return true;
        done = true;
        if (onComplete != null) onComplete();
        return false;
    }

    float Ease(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) * (-2 * t + 2) / 2;
            default: return t;
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static Runner runner;

    class Runner : MonoBehaviour
    {
        void Update()
        {
            tweens.RemoveAll(d => d.done);
            foreach (var d in tweens.ToArray())
            {
                if (d.done) continue;
                bool running = false;
                try { running = d.Step(d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
                finally { if (!running) d.done = true; }
            }
            tweens.RemoveAll(d => d.done);
        }
    }

    static LTDescr Add(GameObject go, Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float time)
    {
        if (runner == null)
        {
            var g = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(g);
            runner = g.AddComponent<Runner>();
        }
        var d = new LTDescr { target = go, getter = getter, setter = setter, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        return Add(go, () => go.transform.position, v => go.transform.position = v, to, time);
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        return Add(go, () => go.transform.localPosition, v => go.transform.localPosition = v, to, time);
    }

    public static LTDescr rotate(GameObject go, Vector3 to, float time)
    {
        return Add(go, () => go.transform.eulerAngles, v => go.transform.eulerAngles = v, to, time);
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        return Add(go, () => go.transform.localScale, v => go.transform.localScale = v, to, time);
    }

    public static LTDescr value(GameObject go, Action<float> callback, float from, float to, float time)
    {
        var d = Add(go, null, v => callback(v.x), new Vector3(to, 0, 0), time);
        d.from = new Vector3(from, 0, 0);
        return d;
    }

    public static void cancel(GameObject go)
    {
        foreach (var d in tweens) if (d.target == go) d.done = true;
    }
}
