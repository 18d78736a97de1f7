// Stand-in for UniRx.Subject<T>: a hot stream the game pushes items into. Each item goes to the observers
// subscribed when OnNext starts; after OnCompleted/OnError nothing more is sent and late subscribers get the end.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class Subject<T> : IObserver<T>, IObservable<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped;
        Exception error;

        public void OnNext(T value)
        {
            if (stopped) return;
            foreach (var o in observers.ToArray())
                o.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            this.error = error;
            var list = observers.ToArray();
            observers.Clear();
            foreach (var o in list)
                o.OnError(error);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            var list = observers.ToArray();
            observers.Clear();
            foreach (var o in list)
                o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped)
            {
                if (error != null) observer.OnError(error);
                else observer.OnCompleted();
                return new ActionDisposable(null);
            }
            observers.Add(observer);
            return new ActionDisposable(() => observers.Remove(observer));
        }
    }
}
