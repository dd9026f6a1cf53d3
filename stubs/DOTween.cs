// Stand-in for DOTween (DG.Tweening): the tweens that the game starts, advanced by Time.deltaTime from a hidden runner
// object kept across scenes. A tween whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

public enum LoopType
{
    Restart,
    Yoyo
}

public enum Ease
{
    OutQuad,
    OutBounce
}

public class Tween
{
    internal UnityEngine.Object target;
    internal float duration;
    internal Action<float> apply;
    private float _elapsed;
    private int _loops = 1;
    private LoopType _loopType;
    private Ease _ease;
    private bool _back;
    private Action _onComplete;

    public Tween OnComplete(Action action)
    {
        _onComplete = action;
        return this;
    }

    public Tween SetLoops(int loops, LoopType loopType)
    {
        _loops = loops;
        _loopType = loopType;
        return this;
    }

    public Tween SetEase(Ease ease)
    {
        _ease = ease;
        return this;
    }

    // Returns true when the tween has ended.
    internal bool Step(float dt)
    {
        _elapsed = Math.Min(_elapsed + dt, duration);
        var t = duration > 0 ? _elapsed / duration : 1;
        t = _back ? 1 - t : t;
        apply(_ease == Ease.OutBounce ? Bounce(t) : t * (2 - t));
        if (_elapsed < duration)
        {
            return false;
        }

        if (_loops != 1)
        {
            _loops = _loops > 0 ? _loops - 1 : _loops;
            _elapsed = 0;
            _back = _loopType == LoopType.Yoyo && !_back;
            return false;
        }

        _onComplete?.Invoke();
        return true;
    }

    private static float Bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        return t < 1 / d ? n * t * t
            : t < 2 / d ? n * (t -= 1.5f / d) * t + 0.75f
            : t < 2.5f / d ? n * (t -= 2.25f / d) * t + 0.9375f
            : n * (t -= 2.625f / d) * t + 0.984375f;
    }
}

internal class TweenRunner : MonoBehaviour
{
    private static TweenRunner _runner;
    private readonly List<Tween> _tweens = new List<Tween>();

    internal static Tween Add(UnityEngine.Object target, float duration, Action<float> apply)
    {
        if (!_runner)
        {
            var holder = new GameObject("[DOTween]");
            DontDestroyOnLoad(holder);
            _runner = holder.AddComponent<TweenRunner>();
        }

        var tween = new Tween { target = target, duration = duration, apply = apply };
        _runner._tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        foreach (var tween in _tweens.ToList())
        {
            if (!tween.target || tween.Step(Time.deltaTime))
            {
                _tweens.Remove(tween);
            }
        }
    }
}

public static class ShortcutExtensions
{
    public static Tween DOScale(this Transform t, Vector3 to, float duration)
    {
        var from = t.localScale;
        return TweenRunner.Add(t, duration, k => t.localScale = Vector3.Lerp(from, to, k));
    }

    public static Tween DOLocalMove(this Transform t, Vector3 to, float duration)
    {
        var from = t.localPosition;
        return TweenRunner.Add(t, duration, k => t.localPosition = Vector3.Lerp(from, to, k));
    }

    public static Tween DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
    {
        var from = t.localPosition;
        return TweenRunner.Add(t, duration, k => t.localPosition = from + punch * Swing(k, vibrato));
    }

    public static Tween DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
    {
        var from = t.localScale;
        return TweenRunner.Add(t, duration, k => t.localScale = from + punch * Swing(k, vibrato));
    }

    /// <summary>
    /// elasticity is ignored in this stub and the swing is a fixed decaying sine. In DOTween,
    /// elasticity sets how far the punch goes past the start when bouncing back.
    /// </summary>
    public static Tween DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
    {
        var from = t.localRotation;
        return TweenRunner.Add(t, duration, k => t.localRotation = from * Quaternion.Euler(punch * Swing(k, vibrato)));
    }

    public static Tween DOColor(this Graphic g, Color to, float duration)
    {
        var from = g.color;
        return TweenRunner.Add(g, duration, k => g.color = Color.Lerp(from, to, k));
    }

    // A swing that dies away and ends where it started.
    private static float Swing(float k, int vibrato) => (float)Math.Sin(k * Math.Max(vibrato, 1) * Math.PI) * (1 - k);
}
