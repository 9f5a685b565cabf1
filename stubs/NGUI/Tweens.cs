// Stand-in for NGUI's tweens (the real plug-in is not available): behaviours that move a value over simulated time, then run onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, PingPong }

    public Style style;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float clock;
    float factor;
    float direction = 1f;

    /// <summary>
    /// A zero duration here still waits for the next Update to reach the end value and run
    /// onFinished. NGUI's Begin methods for alpha, color, position and scale apply the end value at
    /// once and leave the tween disabled when the duration is zero or less.
    /// </summary>
    protected static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
        {
            tween = go.AddComponent<T>();
        }
        tween.style = Style.Once;
        tween.duration = duration;
        tween.delay = delay;
        tween.onFinished = new List<EventDelegate>();
        tween.clock = 0f;
        tween.factor = 0f;
        tween.direction = 1f;
        tween.enabled = true;
        return tween;
    }

    protected abstract void Sample(float factor);

    public void AddOnFinished(EventDelegate.Callback del)
    {
        onFinished.Add(new EventDelegate(del));
    }

    public void PlayReverse()
    {
        direction = -1f;
        enabled = true;
    }

    void Update()
    {
        // Time.deltaTime drives the tween here. NGUI tweens ignore the time scale by default and
        // use real time.
        clock += Time.deltaTime;
        if (clock < delay)
        {
            return;
        }
        factor += direction * (duration > 0f ? Time.deltaTime / duration : 1f);
        if (style == Style.PingPong && (factor > 1f || factor < 0f))
        {
            factor = factor > 1f ? 2f - factor : -factor;
            direction = -direction;
        }
        bool done = style == Style.Once && (direction > 0f ? factor >= 1f : factor <= 0f);
        factor = System.Math.Clamp(factor, 0f, 1f);
        Sample(factor);
        if (done)
        {
            enabled = false;
            foreach (EventDelegate del in onFinished.ToArray())
            {
                del.Execute();
            }
        }
    }

    protected T Target<T>() where T : Component
    {
        T target = GetComponent<T>();
        return target != null ? target : GetComponentInChildren<T>();
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    float held = 1f;

    public float value
    {
        get
        {
            UIRect rect = Target<UIRect>();
            return rect != null ? rect.alpha : held;
        }
        set
        {
            UIRect rect = Target<UIRect>();
            if (rect != null)
            {
                rect.alpha = value;
            }
            held = value;
        }
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
    {
        TweenAlpha tween = Begin<TweenAlpha>(go, duration, delay);
        tween.from = tween.value;
        tween.to = alpha;
        return tween;
    }

    protected override void Sample(float factor)
    {
        value = from + (to - from) * factor;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;
    Color held = Color.white;

    public Color value
    {
        get
        {
            UIWidget widget = Target<UIWidget>();
            return widget != null ? widget.color : held;
        }
        set
        {
            UIWidget widget = Target<UIWidget>();
            if (widget != null)
            {
                widget.color = value;
            }
            held = value;
        }
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tween = Begin<TweenColor>(go, duration, 0f);
        tween.from = tween.value;
        tween.to = color;
        return tween;
    }

    protected override void Sample(float factor)
    {
        value = Color.Lerp(from, to, factor);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration, 0f);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }

    protected override void Sample(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration, 0f);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween;
    }

    protected override void Sample(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}
