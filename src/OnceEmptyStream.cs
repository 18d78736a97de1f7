using System;

public interface IOnceEmptyStream
{
    IDisposable Listen(Action action, Priority priority);
}

/// <summary>
/// A stream without data whose listeners hear one Send only: Send calls them and forgets them.
/// </summary>
public class OnceEmptyStream : IOnceEmptyStream
{
    readonly Listeners<bool> listeners = new Listeners<bool>();

    public IDisposable Listen(Action action, Priority priority)
    {
        return listeners.Add(b => action());
    }

    public void Send()
    {
        listeners.Send(true, true);
    }
}
