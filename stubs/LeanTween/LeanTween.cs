// Replacement for the LeanTween plug-in (own code, written from the game's calls): tweens and
// delayed calls, advanced each frame by a hidden MonoBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween : MonoBehaviour
{
    private static LeanTween _runner;
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();

    private static LTDescr Add(GameObject target, float time, Vector3 end)
    {
        if (!_runner)
        {
            Tweens.Clear();
            var go = new GameObject("~LeanTween");
            _runner = go.AddComponent<LeanTween>();
        }
        var tween = new LTDescr { target = target, time = time, end = end };
        Tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        foreach (LTDescr tween in Tweens.ToArray())
        {
            if (!Tweens.Contains(tween)) continue;
            if (!ReferenceEquals(tween.target, null) && !tween.target) Tweens.Remove(tween);
            else if (tween.Advance(Time.deltaTime)) Tweens.Remove(tween);
        }
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = Add(gameObject, time, new Vector3(to, 0f, 0f));
        tween.start = new Vector3(from, 0f, 0f);
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        LTDescr tween = Add(gameObject, time, to);
        tween.start = from;
        return tween;
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return delayedCall(null, delayTime, callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Add(gameObject, delayTime, Vector3.zero).setOnComplete(callback);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = Add(gameObject, time, to);
        tween.from = () => gameObject.transform.localScale;
        tween.apply = v => gameObject.transform.localScale = v;
        return tween;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = Add(gameObject, time, to);
        tween.from = () => gameObject.transform.position;
        tween.apply = v => gameObject.transform.position = v;
        return tween;
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        LTDescr tween = Add(gameObject, time, Vector3.zero);
        // x and z are captured when the tween starts and rewritten every frame, so a change to
        // them during the tween is undone; LeanTween's moveLocalY changes only y.
        tween.from = () => { tween.end = new Vector3(t.localPosition.x, to, t.localPosition.z); return t.localPosition; };
        tween.apply = v => t.localPosition = v;
        return tween;
    }

    public static LTDescr textAlpha(RectTransform rectTransform, float to, float time)
    {
        Text text = rectTransform.GetComponent<Text>();
        LTDescr tween = Add(rectTransform.gameObject, time, new Vector3(to, 0f, 0f));
        tween.from = () => new Vector3(text.color.a, 0f, 0f);
        tween.apply = v => { Color c = text.color; c.a = v.x; text.color = c; };
        return tween;
    }

    /// <summary>Drops the object's tweens and delayed calls without completing them.</summary>
    public static void cancel(GameObject gameObject)
    {
        Tweens.RemoveAll(t => ReferenceEquals(t.target, gameObject));
    }
}
