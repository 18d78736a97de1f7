/*
 * Immutable payloads describing single changes to an indexed collection: a removal (index and
 * removed value), a move (old index, new index and value) and a replacement (index, old value and
 * new value). Properties have private setters, so each event keeps the data it was built with.
 * ToString renders every field, for example "Index:2 Value:x".
 */
using System;
using UniRx;


public class CollectionRemoveEvent<T>
{
    public int Index { get; private set; }
    public T Value { get; private set; }

    public CollectionRemoveEvent(int index, T value)
    {
        Index = index;
        Value = value;
    }

    public override string ToString()
    {
        return string.Format("Index:{0} Value:{1}", Index, Value);
    }
}

public class CollectionMoveEvent<T>
{
    public int OldIndex { get; private set; }
    public int NewIndex { get; private set; }
    public T Value { get; private set; }

    public CollectionMoveEvent(int oldIndex, int newIndex, T value)
    {
        OldIndex = oldIndex;
        NewIndex = newIndex;
        Value = value;
    }

    public override string ToString()
    {
        return string.Format("OldIndex:{0} NewIndex:{1} Value:{2}", OldIndex, NewIndex, Value);
    }
}

public class CollectionReplaceEvent<T>
{
    public int Index { get; private set; }
    public T OldValue { get; private set; }
    public T NewValue { get; private set; }

    public CollectionReplaceEvent(int index, T oldValue, T newValue)
    {
        Index = index;
        OldValue = oldValue;
        NewValue = newValue;
    }

    public override string ToString()
    {
        return string.Format("Index:{0} OldValue:{1} NewValue:{2}", Index, OldValue, NewValue);
    }
}
