/*
 * Gathers subscriptions and other disposables through add or Collect, and releases them together:
 * DisconnectAll, or Dispose, disposes each entry in list order and then empties the list.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UniRx;
using System;

public class ConnectionCollector : List<IDisposable>, IDisposable, IConnectionCollector
{
    public IDisposable add { set { Add(value); } }

    public void DisconnectAll()
    {
        foreach (var observer in this)
        {
            observer.Dispose();
        }
        Clear();
    }

    /// <summary>
    /// disp is disposed even when it was not in the list; that case only logs an error.
    /// </summary>
    public void RemoveAndDispose(IDisposable disp)
    {
        var contains = Remove(disp);
        if (!contains)
        {
            UnityEngine.Debug.LogError("that was not in collection");
        }
        disp.Dispose();
    }

    public void Dispose()
    {
        DisconnectAll();
    }

    public void Collect(IDisposable connection)
    {
        add = connection;
    }
}
