// Stand-in for NGUI's tweens (NGUI plugin): UITweener runs in game time from `from` to `to` over
// its duration after its delay (Once, Loop or PingPong) and then calls onFinished; TweenAlpha,
// TweenPosition and TweenScale apply the value. A placeholder's own UITweener applies nothing.
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public bool steeperCurves;
    public int tweenGroup;
    public string tweenGroupName = "";
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public GameObject eventReceiver { get; set; }
    public string callWhenFinished = "";

    bool mStarted;
    float mStartTime;
    float mDuration;
    float mAmountPerDelta = 1000f;
    float mFactor;

    public float amountPerDelta
    {
        get
        {
            if (mDuration != duration)
            {
                mDuration = duration;
                mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
            }
            return mAmountPerDelta;
        }
    }
    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

    protected virtual void Start() { Update(); }

    protected void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? RealTime.time : Time.time;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = time + delay;
            delta = 0f;
        }
        if (time < mStartTime) return;

        mFactor += amountPerDelta * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mAmountPerDelta = -mAmountPerDelta; }
            else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mAmountPerDelta = -mAmountPerDelta; }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            var prev = current;
            current = this;
            try
            {
                EventDelegate.Execute(onFinished);
                if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                    eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
            finally { current = prev; }
        }
        else Sample(mFactor, false);
    }

    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

    /// <summary>Applies the value at the factor, shaped by the method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float v = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v)); if (steeperCurves) v *= v; break;
            case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * v); if (steeperCurves) v = 1f - (1f - v) * (1f - v); break;
            case Method.EaseInOut: v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI); break;
            case Method.BounceIn: v = Bounce(v); break;
            case Method.BounceOut: v = 1f - Bounce(1f - v); break;
        }
        // The eased value goes straight to OnUpdate, unlike NGUI, which first passes it through
        // the tween's animationCurve.
        OnUpdate(v, isFinished);
    }
    static float Bounce(float v)
    {
        // A ball dropped from 1 that bounces three times, mirrored to rise.
        v = 1f - v;
        float r;
        if (v < 1f / 2.75f) r = 7.5625f * v * v;
        else if (v < 2f / 2.75f) { v -= 1.5f / 2.75f; r = 7.5625f * v * v + 0.75f; }
        else if (v < 2.5f / 2.75f) { v -= 2.25f / 2.75f; r = 7.5625f * v * v + 0.9375f; }
        else { v -= 2.625f / 2.75f; r = 7.5625f * v * v + 0.984375f; }
        return 1f - r;
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    public void Play(bool forward)
    {
        // Unlike NGUI's Play, which also restarts the delay when it enables a disabled tween and
        // calls Update at once, this stub only sets the direction and enables the component.
        mAmountPerDelta = Mathf.Abs(amountPerDelta) * (forward ? 1f : -1f);
        enabled = true;
    }
    public void Toggle()
    {
        if (mFactor > 0f) mAmountPerDelta = -amountPerDelta;
        else mAmountPerDelta = Mathf.Abs(amountPerDelta);
        enabled = true;
    }
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected virtual void OnUpdate(float factor, bool isFinished) { }

    /// <summary>Adds (or takes) the tween of type T on the object and plays it from the start.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp != null && comp.tweenGroup != 0)
        {
            comp = null;
            foreach (var c in go.GetComponents<T>()) if (c.tweenGroup == 0) { comp = c; break; }
        }
        // An existing tween keeps its onFinished list, eventReceiver and callWhenFinished here,
        // whereas NGUI's Begin clears them.
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    UIRect mRect;

    UIRect target
    {
        get
        {
            if (mRect == null) mRect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
            return mRect;
        }
    }
    public float value
    {
        get { return target != null ? target.alpha : 1f; }
        set { if (target != null) target.alpha = value; }
    }
    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }
    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        var c = Begin<TweenPosition>(go, duration);
        c.worldSpace = worldSpace;
        c.from = c.value;
        c.to = pos;
        if (duration <= 0f) { c.Sample(1f, true); c.enabled = false; }
        return c;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }
    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        var c = Begin<TweenScale>(go, duration);
        c.from = c.value;
        c.to = scale;
        if (duration <= 0f) { c.Sample(1f, true); c.enabled = false; }
        return c;
    }
}
