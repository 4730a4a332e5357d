// Stand-in for the framework's Timer (delayed calls on game time) and AnimSystem (UI tweens that
// interpolate over frames and call back at the end). Both run from one updater GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public delegate void TimerCallBack(params object[] objs);

public class TimerEvent
{
    public string m_timerName;
    public float m_timeLeft;
    public TimerCallBack m_callBack;
    public object[] m_objs;
}

public static class Timer
{
    public static List<TimerEvent> m_timers = new List<TimerEvent>();
    private static int count;

    public static TimerEvent DelayCallBack(float delayTime, TimerCallBack callBack, params object[] objs)
    {
        FrameWorkUpdater.Ensure();
        var e = new TimerEvent { m_timerName = "Timer" + ++count, m_timeLeft = delayTime, m_callBack = callBack, m_objs = objs };
        m_timers.Add(e);
        return e;
    }

    public static bool GetIsExistTimer(string timerName) => m_timers.Any(t => t.m_timerName == timerName);

    public static void DestroyTimer(TimerEvent timer) => m_timers.Remove(timer);

    internal static void Update(float dt)
    {
        foreach (var t in m_timers.ToList())
        {
            if (!m_timers.Contains(t)) continue;
            t.m_timeLeft -= dt;
            if (t.m_timeLeft > 0) continue;
            m_timers.Remove(t);
            t.m_callBack(t.m_objs);
        }
    }
}

public delegate void AnimCallBack(params object[] arg);
public delegate void AnimCustomMethodFloat(float value);
public enum InterpType { Default, Linear, InOutSine }
public enum RepeatType { Once }

public class AnimData
{
    public GameObject m_animGameObejct;
    public float m_totalTime, m_delayTime, m_currentTime;
    public InterpType m_interp;
    public bool m_ignoreTimeScale;
    public AnimCallBack m_callBack;
    internal Action<float> apply;

    internal float Eased(float t) => m_interp == InterpType.InOutSine ? -(Mathf.Cos(Mathf.PI * t) - 1) / 2 : t;
}

public static class AnimSystem
{
    private static readonly List<AnimData> anims = new List<AnimData>();

    private static AnimData Play(GameObject go, float time, float delay, InterpType interp, bool ignoreTimeScale, AnimCallBack callBack, Action<float> apply)
    {
        FrameWorkUpdater.Ensure();
        var a = new AnimData { m_animGameObejct = go, m_totalTime = time, m_delayTime = delay, m_interp = interp, m_ignoreTimeScale = ignoreTimeScale, m_callBack = callBack, apply = apply };
        anims.Add(a);
        return a;
    }

    public static AnimData UguiMove(GameObject go, Vector3 from, Vector3 to, float time, float delayTime = 0, InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, AnimCallBack callBack = null)
    {
        var rt = go.GetComponent<RectTransform>();
        return Play(go, time, delayTime, interp, IsIgnoreTimeScale, callBack, t => rt.anchoredPosition = Vector3.LerpUnclamped(from, to, t));
    }

    public static AnimData UguiSizeDelta(GameObject go, Vector2 from, Vector2 to, float time, float delayTime = 0, InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, AnimCallBack callBack = null)
    {
        var rt = go.GetComponent<RectTransform>();
        return Play(go, time, delayTime, interp, IsIgnoreTimeScale, callBack, t => rt.sizeDelta = Vector3.LerpUnclamped(from, to, t));
    }

    /// <summary>Fades every Graphic under the object.</summary>
    public static AnimData UguiAlpha(GameObject go, float from, float to, float time, float delayTime = 0, InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, AnimCallBack callBack = null)
    {
        var graphics = go.GetComponentsInChildren<Graphic>(true);
        return Play(go, time, delayTime, interp, IsIgnoreTimeScale, callBack, t =>
        {
            foreach (var g in graphics) g.color = new Color(g.color.r, g.color.g, g.color.b, from + (to - from) * t);
        });
    }

    public static AnimData Scale(GameObject go, Vector3? from, Vector3 to, float time = 0.5f, InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, float delayTime = 0, AnimCallBack callBack = null)
    {
        var start = from ?? go.transform.localScale;
        return Play(go, time, delayTime, interp, IsIgnoreTimeScale, callBack, t => go.transform.localScale = Vector3.LerpUnclamped(start, to, t));
    }

    public static AnimData Rotate(GameObject go, Vector3? from, Vector3 to, float time = 0.5f, float delayTime = 0, bool isLocal = true, InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, AnimCallBack callBack = null)
    {
        var start = from ?? go.transform.localEulerAngles;
        return Play(go, time, delayTime, interp, IsIgnoreTimeScale, callBack, t => go.transform.localEulerAngles = Vector3.LerpUnclamped(start, to, t));
    }

    /// <summary>Switches the object off and on every space seconds for time seconds.</summary>
    public static AnimData Blink(GameObject go, float space, float time, float delayTime = 0, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, AnimCallBack callBack = null)
    {
        return Play(go, time, delayTime, InterpType.Linear, IsIgnoreTimeScale, callBack, t => go.SetActive((int)(t * time / space) % 2 == 1));
    }

    public static AnimData CustomMethodToFloat(AnimCustomMethodFloat method, float from, float to, float time = 0.5f, float delayTime = 0, InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, AnimCallBack callBack = null)
    {
        return Play(null, time, delayTime, interp, IsIgnoreTimeScale, callBack, t => method(from + (to - from) * t));
    }

    internal static void Update(float scaled, float unscaled)
    {
        foreach (var a in anims.ToList())
        {
            float dt = a.m_ignoreTimeScale ? unscaled : scaled;
            if (a.m_delayTime > 0) { a.m_delayTime -= dt; continue; }
            a.m_currentTime += dt;
            float t = a.m_totalTime <= 0 ? 1 : Mathf.Clamp01(a.m_currentTime / a.m_totalTime);
            bool targetGone = !(a.m_animGameObejct is null) && a.m_animGameObejct == null;
            if (!targetGone) a.apply(a.Eased(t));
            if (t < 1) continue;
            anims.Remove(a);
            a.m_callBack?.Invoke();
        }
    }

    internal static void Clear() => anims.Clear();
}

/// <summary>Runs the timers and the animations once a frame.</summary>
public class FrameWorkUpdater : MonoBehaviour
{
    private static FrameWorkUpdater instance;

    internal static void Ensure()
    {
        if (instance != null) return;
        Timer.m_timers.Clear();
        AnimSystem.Clear();
        instance = new GameObject("FrameWorkUpdater").AddComponent<FrameWorkUpdater>();
    }

    private void Update()
    {
        Timer.Update(Time.deltaTime);
        AnimSystem.Update(Time.deltaTime, Time.unscaledDeltaTime);
    }
}
