using System;
using System.Collections.Generic;

/// <summary>
/// The listeners of a cell or stream in the order they were added. A listener disposed while a
/// send runs is not called for the rest of that send.
/// </summary>
class Listeners<T>
{
    class Listener : IDisposable
    {
        public Action<T> action;
        public Listeners<T> owner;

        public void Dispose()
        {
            if (owner == null)
                return;
            owner.list.Remove(this);
            owner = null;
        }
    }

    readonly List<Listener> list = new List<Listener>();

    public IDisposable Add(Action<T> action)
    {
        var listener = new Listener() { action = action, owner = this };
        list.Add(listener);
        return listener;
    }

    /// <summary>
    /// With forget the listeners are dropped before they are called, so each one hears this send
    /// only; listeners added during the send wait for the next one.
    /// </summary>
    public void Send(T value, bool forget = false)
    {
        var current = list.ToArray();
        if (forget)
        {
            list.Clear();
        }
        foreach (var listener in current)
        {
            if (listener.owner == this)
            {
                listener.action(value);
            }
        }
    }
}

/// <summary>
/// Runs the given action on the first Dispose only.
/// </summary>
class DisposeAction : IDisposable
{
    Action action;

    public DisposeAction(Action action_)
    {
        action = action_;
    }

    public void Dispose()
    {
        if (action == null)
            return;
        var a = action;
        action = null;
        a();
    }
}
