// Stand-in for the NGUI widget kit's tweens: UITweener and TweenPosition, TweenScale, TweenRotation, TweenAlpha.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a factor between 0 and 1 over duration seconds of engine time, in Update while enabled (an
/// enabled tween plays), and hands it to OnUpdate. Forward runs 0 to 1, reverse 1 to 0. With style Once
/// the play ends at the far end: the last sample, the tween disables itself and onFinished runs
/// (one-shot delegates are removed). PingPong turns round and never finishes.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mDirection = 1f;

    /// <summary>Where the tween stands, 0..1.</summary>
    public float tweenFactor { get => mFactor; set => mFactor = Mathf.Clamp01(value); }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Puts the tween at factor (clamped to 0..1) and applies it there; a later play goes on from it.</summary>
    public void Sample(float factor, bool isFinished)
    {
        mFactor = Mathf.Clamp01(factor);
        OnUpdate(mFactor, isFinished);
    }

    void Update()
    {
        float f = mFactor + (duration > 0f ? mDirection * Time.deltaTime / duration : mDirection);
        // A small tolerance, so that duration / dt frames of float steps land exactly on the end.
        bool atEnd = mDirection > 0f ? f > 1f - 1e-5f : f < 1e-5f;
        if (atEnd && style == Style.Once)
        {
            Sample(mDirection > 0f ? 1f : 0f, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        if (atEnd && style == Style.PingPong)
        {
            f = mDirection > 0f ? 2f - f : -f;
            mDirection = -mDirection;
        }
        Sample(f, false);
    }

    /// <summary>Plays on from the current factor, forward or in reverse.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    /// <summary>Back to the start of the current direction (0 forward, 1 reverse), sampled there.</summary>
    public void ResetToBeginning()
    {
        Sample(mDirection < 0f ? 1f : 0f, false);
    }

    /// <summary>The tween T on go (added if missing), set to duration and playing forward from 0.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.style = Style.Once;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.enabled = true;
        return comp;
    }
}

/// <summary>Moves the local position from from to to.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value { get => transform.localPosition; set => transform.localPosition = value; }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}

/// <summary>Scales the transform from from to to.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value { get => transform.localScale; set => transform.localScale = value; }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}

/// <summary>Turns the local rotation from the Euler angles from to to.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value { get => transform.localRotation; set => transform.localRotation = value; }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(from * (1f - factor) + to * factor);
    }
}

/// <summary>Fades the alpha of the UIWidget or UIPanel on the same object.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect mRect;

    UIRect rect
    {
        get
        {
            if (mRect == null) mRect = GetComponent<UIRect>();
            return mRect;
        }
    }

    public float value
    {
        get => rect != null ? rect.alpha : 1f;
        set { if (rect != null) rect.alpha = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
