// Stand-in for DOTween's Tween: the common base of tweeners and sequences. A tween runs on the engine's
// frame clock (one Engine.update hook per running tween), waits its delay, then plays its loops
// (Restart, Yoyo, Incremental; -1 loops forever) and calls OnComplete once after the last loop.
// A tween whose target was destroyed is killed silently; killing never calls OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        /// <summary>Tweens that run on their own (not inside a sequence) and have not ended: what DOKill searches.</summary>
        internal static readonly List<Tween> running = new List<Tween>();

        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;

        internal bool started;
        bool done;
        float waited, elapsed;
        readonly int bornFrame;
        readonly Action tick;

        internal Tween(object target)
        {
            this.target = target;
            bornFrame = Engine.frameCount;
            tick = Tick;
            Engine.update += tick;
            running.RemoveAll(t => TargetGone(t.target));
            running.Add(this);
        }

        /// <summary>Length of one loop in seconds.</summary>
        internal abstract float LoopDuration();

        /// <summary>Reads the start values; called once, when the delay is over.</summary>
        internal virtual void Startup()
        {
        }

        /// <summary>Shows the tween <paramref name="f"/> (0..1) into one pass, <paramref name="k"/> passes after the first (Incremental).</summary>
        internal abstract void Apply(int k, float f);

        static bool TargetGone(object target) => target is UnityEngine.Object o && !o;

        void Tick()
        {
            // A tween first moves in the frame after the one that made it.
            if (done || Engine.frameCount == bornFrame) return;
            if (TargetGone(target))
            {
                Kill();
                if (DOTween.logBehaviour == LogBehaviour.Verbose)
                    Debug.LogWarning("DOTween: target destroyed, tween killed");
                return;
            }
            var dt = Time.deltaTime;
            if (!started)
            {
                waited += dt;
                if (waited < delay) return;
                dt = waited - delay;
                started = true;
                Startup();
            }
            elapsed += dt;
            if (RenderAt(elapsed, loops))
            {
                End();
                onComplete?.Invoke();
            }
        }

        /// <summary>As a sequence's child: shows the tween <paramref name="time"/> seconds after its insert point.</summary>
        internal void Goto(float time)
        {
            if (TargetGone(target)) return;
            if (!started)
            {
                if (time < delay) return;
                started = true;
                Startup();
            }
            RenderAt(Math.Max(0, time - delay), loops < 0 ? 1 : loops);
        }

        /// <summary>Shows the tween <paramref name="t"/> seconds after its start; true once all loops are played.</summary>
        bool RenderAt(float t, int loopCount)
        {
            var d = LoopDuration();
            if (loopCount >= 0 && t >= d * loopCount)
            {
                Render(loopCount - 1, 1);
                return true;
            }
            if (d <= 0)
            {
                Render(0, 1);
                return false;
            }
            var k = (int)Math.Floor(t / d);
            Render(k, t / d - k);
            return false;
        }

        void Render(int k, float f)
        {
            if (loopType == LoopType.Incremental)
            {
                Apply(k, f);
                return;
            }
            // Yoyo plays every second pass backwards.
            Apply(0, loopType == LoopType.Yoyo && k % 2 == 1 ? 1 - f : f);
        }

        /// <summary>Full length with loops (infinite for -1), delay excluded.</summary>
        internal float FullDuration() => loops < 0 ? float.PositiveInfinity : LoopDuration() * loops;

        /// <summary>Stops the tween where it is; OnComplete is not called.</summary>
        internal void Kill() => End();

        /// <summary>Moves a tween into a sequence: the sequence drives it from then on.</summary>
        internal void Nest() => End();

        void End()
        {
            done = true;
            Engine.update -= tick;
            running.Remove(this);
        }
    }
}
