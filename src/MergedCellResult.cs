using System;

/// <summary>
/// Two cells seen as one value made by the selector.
/// </summary>
public class MergedCellResult<R>
{
    Func<R> current;
    Func<Action, IDisposable> listenBoth;

    internal MergedCellResult(Func<R> current_, Func<Action, IDisposable> listenBoth_)
    {
        current = current_;
        listenBoth = listenBoth_;
    }

    /// <summary>
    /// Calls action with the merged current values at once and again whenever either cell changes.
    /// </summary>
    public IDisposable Bind(Action<R> action)
    {
        var started = false;
        var connection = listenBoth(() =>
        {
            if (started)
            {
                action(current());
            }
        });
        started = true;
        action(current());
        return connection;
    }
}

public static class CellExtensions
{
    public static MergedCellResult<R> Merge<T1, T2, R>(this Cell<T1> first, Cell<T2> second, Func<T1, T2, R> selector)
    {
        return new MergedCellResult<R>(
            () => selector(first.value, second.value),
            changed =>
            {
                // Bind calls at once; MergedCellResult.Bind skips those first calls itself.
                var a = first.Bind(v => changed());
                var b = second.Bind(v => changed());
                return new DisposeAction(() =>
                {
                    a.Dispose();
                    b.Dispose();
                });
            });
    }
}
