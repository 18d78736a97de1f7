// Stand-in for UniRx.ReactiveCollection<T>: a Collection<T> that reports its new count after every add or remove.
using System;
using System.Collections.ObjectModel;

namespace UniRx
{
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] Subject<int> countChanged;

        /// <summary>The count after each change; nothing is sent on subscribe.</summary>
        public IObservable<int> ObserveCountChanged() => countChanged ?? (countChanged = new Subject<int>());

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            countChanged?.OnNext(Count);
        }
    }
}
