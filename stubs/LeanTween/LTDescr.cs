// Replacement for the LeanTween plug-in (own code, written from the game's calls): one tween.
using System;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal float time, delay, passed;
    internal bool started;
    internal Func<Vector3> from;
    internal Vector3 start, end;
    internal Action<Vector3> apply;
    internal Action<float> onUpdateFloat;
    internal Action<Vector3> onUpdateVector;
    internal Action onComplete;
    internal LeanTweenType ease = LeanTweenType.linear;

    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Vector3> onUpdate) { onUpdateVector = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }

    /// <summary>Advances the tween; true once it has finished.</summary>
    internal bool Advance(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
        }
        if (!started)
        {
            started = true;
            if (from != null) start = from();
        }
        passed += dt;
        float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        Vector3 value = Vector3.LerpUnclamped(start, end, Ease(ratio));
        apply?.Invoke(value);
        onUpdateFloat?.Invoke(value.x);
        onUpdateVector?.Invoke(value);
        if (ratio < 1f) return false;
        onComplete?.Invoke();
        return true;
    }

    private float Ease(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1.0) / 2.0);
            case LeanTweenType.easeOutBack: return 1f + 2.70158f * (float)Math.Pow(t - 1f, 3) + 1.70158f * (float)Math.Pow(t - 1f, 2);
            // Any other ease runs linear here; this enum holds only five eases, while LeanTween
            // has many more.
            default: return t;
        }
    }
}
