// Stand-in for UniRx.ReactiveProperty<T> and its kin: a value that publishes itself to each new subscriber and
// then every change (a set to an equal value publishes nothing). Saved objects hold these, so the class is
// [Serializable] with only the value saved; the subscriber list is made again on first use after loading.
using System;
using System.Collections.Generic;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        T value;

        /// <summary>True only for a property made from a stream that has not sent a value yet: it has none to
        /// publish on subscribe.</summary>
        [NonSerialized] internal bool empty;

        [NonSerialized] List<IObserver<T>> observers;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue) => value = initialValue;

        List<IObserver<T>> Observers => observers ?? (observers = new List<IObserver<T>>());

        public T Value
        {
            get => value;
            set
            {
                if (!empty && EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                empty = false;
                foreach (var o in Observers.ToArray())
                    o.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (!empty) observer.OnNext(value);
            Observers.Add(observer);
            return new ActionDisposable(() => Observers.Remove(observer));
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }

        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class DoubleReactiveProperty : ReactiveProperty<double>
    {
    }

    /// <summary>The latest value of a source stream, published like a ReactiveProperty's.</summary>
    public class ReadOnlyReactiveProperty<T> : IObservable<T>
    {
        readonly ReactiveProperty<T> latest;

        internal ReadOnlyReactiveProperty(IObservable<T> source) => latest = source.ToReactiveProperty();

        public T Value => latest.Value;

        public IDisposable Subscribe(IObserver<T> observer) => latest.Subscribe(observer);
    }

    public static class ReactivePropertyExtensions
    {
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source)
        {
            var property = new ReactiveProperty<T> { empty = true };
            source.Subscribe(x => property.Value = x);
            return property;
        }

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) =>
            new ReadOnlyReactiveProperty<T>(source);
    }
}
