using System;

public class DateTimeCell : Cell<DateTime>
{
    public DateTimeCell(DateTime val) : base(val)
    {
    }

    /// <summary>
    /// Like Bind, but each call also gets a collector for the connections it opens. Before the next
    /// call (or on Dispose) those connections are disposed, so a watcher made for an old date never
    /// outlives it.
    /// </summary>
    public IDisposable WhateverBind(Action<DateTime, IConnectionCollector> action)
    {
        var connections = new ConnectionCollector();
        var binding = Bind(date =>
        {
            connections.DisconnectAll();
            action(date, connections);
        });
        return new DisposeAction(() =>
        {
            binding.Dispose();
            connections.DisconnectAll();
        });
    }
}
