// Stand-in for UniRx.Subject<T>: a hot stream the game pushes items into. Each item goes to the observers
// subscribed when OnNext starts.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class Subject<T> : IObservable<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public void OnNext(T value)
        {
            foreach (var o in observers.ToArray())
                o.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new ActionDisposable(() => observers.Remove(observer));
        }
    }
}
