// Stand-in for DOTween's Tweener: a tween of one value from where it is when the tween starts to an
// end value (or start + value when relative), with easing; speed-based tweens take their duration
// from the distance at start (duration = distance / speed).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal float duration;
        internal bool relative;
        internal bool speedBased;
        internal Ease ease = Ease.OutQuad;

        internal Tweener(object target, float duration) : base(target)
        {
            this.duration = duration;
        }

        internal override float LoopDuration() => duration;

        internal float Eased(float f) => ease == Ease.Linear ? f : 1 - (1 - f) * (1 - f);

        internal static Tweener Float(object target, Func<float> get, Action<float> set, float to, float duration) =>
            new ValueTweener<float>(target, get, set, to, duration, Mathf.LerpUnclamped, (a, b) => a + b, (a, b) => Math.Abs(b - a));

        internal static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration) =>
            new ValueTweener<Vector3>(target, get, set, to, duration, Vector3.LerpUnclamped, (a, b) => a + b, Vector3.Distance);
    }

    sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly T value;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly Func<T, T, float> distance;
        /// <summary>Changes the end value once the start is known (DORotate's shortest way round).</summary>
        internal Func<T, T, T> adjustEnd;
        T start, end;

        internal ValueTweener(object target, Func<T> get, Action<T> set, T value, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, float> distance) : base(target, duration)
        {
            this.get = get;
            this.set = set;
            this.value = value;
            this.lerp = lerp;
            this.add = add;
            this.distance = distance;
        }

        internal override void Startup()
        {
            start = get();
            end = relative ? add(start, value) : value;
            if (adjustEnd != null) end = adjustEnd(start, end);
            if (speedBased) duration = distance(start, end) / duration;
        }

        internal override void Apply(int k, float f) => set(lerp(start, end, k + Eased(f)));
    }
}
