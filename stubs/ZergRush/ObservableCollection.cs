// Stand-in for ZergRush: observable collections (a list that reports inserts and removals to its listeners,
// after the change is made).
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZergRush
{
    /// <summary>
    /// After each Insert or RemoveAt (Add inserts at the end) the list sends index, plus the value
    /// for inserts, to that event's stream; Listen's handle unhooks on Dispose, and a send walks a
    /// snapshot, so listeners added mid-send wait for the next send. The list never sends reset or
    /// replace events.
    /// </summary>
    public interface IObservableCollection<T> : IEnumerable<T>
    {
        int Count { get; }
        CollectionEventStream<AddEvent<T>> ObserveAdd();
        CollectionEventStream<RemoveEvent<T>> ObserveRemove();
        /// <summary>Sent (with null) when the collection is emptied at once.</summary>
        CollectionEventStream<object> ObserveReset();
        CollectionEventStream<ReplaceEvent<T>> ObserveReplace();
    }

    public class AddEvent<T>
    {
        public int Index;
        public T Value;
    }

    public class RemoveEvent<T>
    {
        public int Index;
    }

    public class ReplaceEvent<T>
    {
    }

    /// <summary>
    /// Events of one kind, sent to the listeners in the order they were added; a listener disposed
    /// during a send is not called for the rest of it.
    /// </summary>
    public class CollectionEventStream<E>
    {
        sealed class Listener : IDisposable
        {
            public Action<E> action;
            public CollectionEventStream<E> owner;

            public void Dispose()
            {
                owner?.listeners.Remove(this);
                owner = null;
            }
        }

        readonly List<Listener> listeners = new List<Listener>();

        public IDisposable Listen(Action<E> action)
        {
            var listener = new Listener { action = action, owner = this };
            listeners.Add(listener);
            return listener;
        }

        internal void Send(E e)
        {
            foreach (var listener in listeners.ToArray())
                if (listener.owner == this)
                    listener.action(e);
        }
    }

    public class ObservableList<T> : IObservableCollection<T>
    {
        readonly List<T> items = new List<T>();
        readonly CollectionEventStream<AddEvent<T>> added = new CollectionEventStream<AddEvent<T>>();
        readonly CollectionEventStream<RemoveEvent<T>> removed = new CollectionEventStream<RemoveEvent<T>>();
        readonly CollectionEventStream<object> reset = new CollectionEventStream<object>();
        readonly CollectionEventStream<ReplaceEvent<T>> replaced = new CollectionEventStream<ReplaceEvent<T>>();

        public int Count => items.Count;

        public T this[int index]
        {
            get => items[index];
        }

        public void Add(T item) => Insert(items.Count, item);

        public void Insert(int index, T item)
        {
            items.Insert(index, item);
            added.Send(new AddEvent<T> { Index = index, Value = item });
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
            removed.Send(new RemoveEvent<T> { Index = index });
        }

        public CollectionEventStream<AddEvent<T>> ObserveAdd() => added;
        public CollectionEventStream<RemoveEvent<T>> ObserveRemove() => removed;
        public CollectionEventStream<object> ObserveReset() => reset;
        public CollectionEventStream<ReplaceEvent<T>> ObserveReplace() => replaced;

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
