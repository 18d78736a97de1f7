// Stand-in for UniRx: the plumbing behind its operators: an observable made from a subscribe function, an
// observer made from three callbacks, and a group of subscriptions that are disposed together.
using System;
using System.Collections.Generic;

namespace UniRx
{
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) => this.subscribe = subscribe;

        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) => onNext(value);

        public void OnError(Exception error) => onError(error);

        public void OnCompleted() => onCompleted();
    }

    /// <summary>Subscriptions disposed together. One added after disposal is disposed at once (an item, and so
    /// an unsubscription, can arrive while Subscribe is still running).</summary>
    internal sealed class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();

        public bool IsDisposed { get; private set; }

        public void Add(IDisposable item)
        {
            if (IsDisposed) item.Dispose();
            else items.Add(item);
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            foreach (var item in items.ToArray())
                item.Dispose();
            items.Clear();
        }
    }

    internal sealed class ActionDisposable : IDisposable
    {
        Action action;

        public ActionDisposable(Action action) => this.action = action;

        public void Dispose()
        {
            var a = action;
            action = null;
            a?.Invoke();
        }
    }
}
