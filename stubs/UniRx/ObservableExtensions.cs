// Stand-in for UniRx's Subscribe(onNext): the returned IDisposable unsubscribes (no item is handed on after it,
// nor after the stream ends). An exception thrown by onNext reaches whoever sent the item; an error the stream
// ends with is thrown, as UniRx does when no onError is given.
using System;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            var subscription = new CompositeDisposable();
            subscription.Add(source.Subscribe(new AnonymousObserver<T>(
                x =>
                {
                    if (!subscription.IsDisposed) onNext(x);
                },
                e =>
                {
                    subscription.Dispose();
                    ExceptionDispatchInfo.Capture(e).Throw();
                },
                subscription.Dispose)));
            return subscription;
        }
    }
}
