// Stand-in for UniRx's frame- and time-based streams, run on the engine stand-in's frame clock (the Engine.update
// hook of each frame and scaled game time), never on threads: EveryUpdate, Timer, Interval, TimerFrame,
// ObserveEveryValueChanged; also TakeUntilDisable, TakeUntilDestroy and UnityEvent.AsObservable.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UniRx
{
    /// <summary>
    /// Calls back in the Engine.update hook of each frame after the one it was made in, until disposed, with the
    /// game time since then. That time is summed from Time.deltaTime in double, as a float Time.time drifts.
    /// </summary>
    internal sealed class FrameHook : IDisposable
    {
        /// <summary>Slack for the float rounding of frame times, so a 0.2 s period at 60 frames a second is 12 frames.</summary>
        internal const double Slack = 1e-5;

        readonly Action<double> tick;
        readonly int startFrame = Engine.frameCount;
        double elapsed;
        bool disposed;

        public FrameHook(Action<double> tick)
        {
            this.tick = tick;
            Engine.update += Run;
        }

        void Run()
        {
            if (disposed || Engine.frameCount == startFrame) return;
            elapsed += Time.deltaTime;
            tick(elapsed);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Engine.update -= Run;
        }
    }

    public static partial class Observable
    {
        /// <summary>0, 1, 2, ... once a frame, from the frame after the subscription.</summary>
        public static IObservable<long> EveryUpdate() =>
            Create<long>(o =>
            {
                var count = 0L;
                return new FrameHook(_ => o.OnNext(count++));
            });

        /// <summary>0 in the first frame that ends <paramref name="dueTime"/> of game time after the subscription,
        /// then the end.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) =>
            Create<long>(o =>
            {
                FrameHook hook = null;
                hook = new FrameHook(elapsed =>
                {
                    if (elapsed < dueTime.TotalSeconds - FrameHook.Slack) return;
                    hook.Dispose();
                    o.OnNext(0);
                    o.OnCompleted();
                });
                return hook;
            });

        /// <summary>0, 1, 2, ... every <paramref name="period"/> of game time (at most one a frame).</summary>
        public static IObservable<long> Interval(TimeSpan period) =>
            Create<long>(o =>
            {
                var step = period.TotalSeconds;
                var due = step;
                var count = 0L;
                return new FrameHook(elapsed =>
                {
                    if (elapsed < due - FrameHook.Slack) return;
                    due += step;
                    if (due <= elapsed) due = elapsed + step;
                    o.OnNext(count++);
                });
            });

        /// <summary>0 once <paramref name="dueFrameCount"/> frames have passed since the subscription, then the end.</summary>
        public static IObservable<long> TimerFrame(int dueFrameCount) =>
            Create<long>(o =>
            {
                var due = Engine.frameCount + dueFrameCount;
                FrameHook hook = null;
                hook = new FrameHook(_ =>
                {
                    if (Engine.frameCount < due) return;
                    hook.Dispose();
                    o.OnNext(0);
                    o.OnCompleted();
                });
                return hook;
            });

        /// <summary>The source's items until the component gets OnDisable (disabled, its object deactivated or
        /// destroyed), then the end.</summary>
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component component)
        {
            var behaviour = (Behaviour)component;
            return TakeUntil(source, stop => behaviour.disabled += stop, stop => behaviour.disabled -= stop);
        }

        /// <summary>The source's items until the component is destroyed, then the end.</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component component) =>
            TakeUntil(source, stop => component.destroying += stop, stop => component.destroying -= stop);

        /// <summary>The source's items until the engine event that <paramref name="listen"/> hooks is raised, then the end.</summary>
        static IObservable<T> TakeUntil<T>(IObservable<T> source, Action<Action> listen, Action<Action> stopListening) =>
            Create<T>(o =>
            {
                var subscription = new CompositeDisposable();
                Action stop = null;
                stop = () =>
                {
                    subscription.Dispose();
                    o.OnCompleted();
                };
                listen(stop);
                subscription.Add(new ActionDisposable(() => stopListening(stop)));
                subscription.Add(source.Subscribe(new AnonymousObserver<T>(o.OnNext, e =>
                {
                    subscription.Dispose();
                    o.OnError(e);
                }, () =>
                {
                    subscription.Dispose();
                    o.OnCompleted();
                })));
                return subscription;
            });
    }

    public static class ObserveExtensions
    {
        /// <summary>The selected value at once, then each frame in which it differs from the last one sent.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source,
            Func<TSource, TProperty> propertySelector) where TSource : class =>
            Observable.Create<TProperty>(o =>
            {
                var last = propertySelector(source);
                o.OnNext(last);
                return new FrameHook(_ =>
                {
                    var value = propertySelector(source);
                    if (EqualityComparer<TProperty>.Default.Equals(last, value)) return;
                    last = value;
                    o.OnNext(value);
                });
            });
    }

    public static class UnityEventExtensions
    {
        /// <summary>A Unit each time the event is invoked (e.g. a button's onClick).</summary>
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) =>
            Observable.Create<Unit>(o =>
            {
                UnityAction call = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return new ActionDisposable(() => unityEvent.RemoveListener(call));
            });
    }
}
