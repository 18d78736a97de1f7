using System;
using System.Collections.Generic;

/// <summary>
/// A value that tells its listeners when it changes. Setting an equal value does nothing.
/// </summary>
public class Cell<T>
{
    T value_;
    readonly Listeners<T> listeners = new Listeners<T>();

    public Cell()
    {
    }

    public Cell(T val)
    {
        value_ = val;
    }

    public virtual T value
    {
        get { return value_; }
        set
        {
            if (EqualityComparer<T>.Default.Equals(value_, value))
                return;
            value_ = value;
            listeners.Send(value);
        }
    }

    /// <summary>
    /// Calls action with the current value at once and then with every new value, until the result
    /// is disposed.
    /// </summary>
    public IDisposable Bind(Action<T> action, Priority priority = Priority.Normal)
    {
        var connection = listeners.Add(action);
        action(value);
        return connection;
    }
}
