// Stand-in for UniRx's Observable operators (extension methods of one static class, so both `Observable.X(src, ...)`
// and `src.X(...)` compile): filtering, projection, First, Merge, CombineLatest and WhenAll, all
// synchronous: an item goes through the chain while its sender's OnNext runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniRx
{
    public static partial class Observable
    {
        /// <summary>
        /// Create is internal here, so only this stub's own operators can use it; UniRx's
        /// Observable.Create is public.
        /// </summary>
        internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        static IDisposable Forward<T, TR>(IObservable<T> source, IObserver<TR> downstream, Action<T> onNext) =>
            source.Subscribe(new AnonymousObserver<T>(onNext, downstream.OnError, downstream.OnCompleted));

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Create<T>(o => Forward(source, o, x =>
            {
                if (predicate(x)) o.OnNext(x);
            }));

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) =>
            Create<TR>(o => Forward(source, o, x => o.OnNext(selector(x))));

        /// <summary>
        /// A negative count here lets every item through, whereas UniRx's Skip throws
        /// ArgumentOutOfRangeException for a count below zero.
        /// </summary>
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) =>
            Create<T>(o =>
            {
                var left = count;
                return Forward(source, o, x =>
                {
                    if (left > 0) left--;
                    else o.OnNext(x);
                });
            });

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) =>
            Create<T>(o =>
            {
                var has = false;
                var last = default(T);
                return Forward(source, o, x =>
                {
                    if (has && EqualityComparer<T>.Default.Equals(last, x)) return;
                    has = true;
                    last = x;
                    o.OnNext(x);
                });
            });

        public static IObservable<T> First<T>(this IObservable<T> source) => First(source, _ => true);

        /// <summary>The first item that matches, then the end; the source subscription is dropped at once.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Create<T>(o =>
            {
                var upstream = new CompositeDisposable();
                var done = false;
                upstream.Add(source.Subscribe(new AnonymousObserver<T>(
                    x =>
                    {
                        if (done || !predicate(x)) return;
                        done = true;
                        upstream.Dispose();
                        o.OnNext(x);
                        o.OnCompleted();
                    },
                    e =>
                    {
                        if (done) return;
                        done = true;
                        o.OnError(e);
                    },
                    () =>
                    {
                        if (done) return;
                        done = true;
                        o.OnError(new InvalidOperationException("sequence is empty"));
                    })));
                return upstream;
            });

        /// <summary>Items of all sources as they come; ends when every source has ended.</summary>
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] others) =>
            Create<T>(o =>
            {
                var sources = new[] { first }.Concat(others).ToArray();
                var subscriptions = new CompositeDisposable();
                var running = sources.Length;
                foreach (var source in sources)
                    subscriptions.Add(source.Subscribe(new AnonymousObserver<T>(o.OnNext, o.OnError, () =>
                    {
                        if (--running == 0) o.OnCompleted();
                    })));
                return subscriptions;
            });

        public static IObservable<TR> CombineLatest<T1, T2, TR>(this IObservable<T1> left, IObservable<T2> right, Func<T1, T2, TR> selector) =>
            CombineLatest(new[] { Boxed(left), Boxed(right) }, v => selector((T1)v[0], (T2)v[1]));

        public static IObservable<TR> CombineLatest<T1, T2, T3, T4, TR>(this IObservable<T1> source1, IObservable<T2> source2,
            IObservable<T3> source3, IObservable<T4> source4, Func<T1, T2, T3, T4, TR> selector) =>
            CombineLatest(new[] { Boxed(source1), Boxed(source2), Boxed(source3), Boxed(source4) },
                v => selector((T1)v[0], (T2)v[1], (T3)v[2], (T4)v[3]));

        static IObservable<object> Boxed<T>(IObservable<T> source) => source.Select(x => (object)x);

        /// <summary>Once every source has sent an item, each item of any source sends the selector over the latest
        /// item of each. Ends when all sources have ended, or one ends without ever sending.</summary>
        static IObservable<TR> CombineLatest<TR>(IObservable<object>[] sources, Func<object[], TR> selector) =>
            Create<TR>(o =>
            {
                var latest = new object[sources.Length];
                var has = new bool[sources.Length];
                var ended = 0;
                var subscriptions = new CompositeDisposable();
                for (var i = 0; i < sources.Length; i++)
                {
                    var k = i;
                    subscriptions.Add(sources[k].Subscribe(new AnonymousObserver<object>(
                        x =>
                        {
                            latest[k] = x;
                            has[k] = true;
                            if (has.All(h => h)) o.OnNext(selector(latest));
                        },
                        o.OnError,
                        () =>
                        {
                            if (++ended == sources.Length || !has[k]) o.OnCompleted();
                        })));
                }
                return subscriptions;
            });

        /// <summary>When every source has ended, one array of each source's last item (in argument order).</summary>
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) =>
            Create<T[]>(o =>
            {
                var last = new T[sources.Length];
                // With no sources, running starts at 0 and no completion ever lowers it, so this
                // stub never sends or ends; UniRx's WhenAll sends an empty array at once and
                // completes.
                var running = sources.Length;
                var subscriptions = new CompositeDisposable();
                for (var i = 0; i < sources.Length; i++)
                {
                    var k = i;
                    subscriptions.Add(sources[k].Subscribe(new AnonymousObserver<T>(x => last[k] = x, o.OnError, () =>
                    {
                        if (--running > 0) return;
                        o.OnNext(last);
                        o.OnCompleted();
                    })));
                }
                return subscriptions;
            });
    }
}
