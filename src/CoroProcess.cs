using System;
using System.Collections;

/// <summary>
/// Runs an iterator as a process. Each Tick advances it by dt seconds: a yielded BattleWait holds it
/// for that long, a yielded IProcess or IEnumerator runs until it is finished, anything else holds it
/// until the next Tick. It is finished when the iterator ends, when it is disposed, or once its owner
/// (if any) is no longer alive.
/// </summary>
public class CoroProcess : IProcess
{
    IEnumerator routine;
    ILivingState owner;
    bool done;
    float waitLeft;
    IProcess inner;

    public CoroProcess(IEnumerator routine_, ILivingState owner_)
    {
        routine = routine_;
        owner = owner_;
    }

    public bool finished
    {
        get
        {
            return done || (owner != null && !owner.isAlive);
        }
    }

    public void Tick(float dt)
    {
        var left = dt;
        while (!finished)
        {
            if (waitLeft > 0)
            {
                if (waitLeft > left)
                {
                    waitLeft -= left;
                    return;
                }
                // Time left after the wait ends goes on to the code after it.
                left -= waitLeft;
                waitLeft = 0;
            }
            else if (inner != null)
            {
                inner.Tick(left);
                left = 0;
                if (!inner.finished)
                    return;
                inner.Dispose();
                inner = null;
            }

            if (!routine.MoveNext())
            {
                done = true;
                return;
            }

            var current = routine.Current;
            if (current is BattleWait)
            {
                waitLeft = ((BattleWait)current).seconds;
            }
            else if (current is IProcess)
            {
                inner = (IProcess)current;
            }
            else if (current is IEnumerator)
            {
                inner = new CoroProcess((IEnumerator)current, owner);
            }
            else
            {
                return;
            }
        }
    }

    public void Dispose()
    {
        if (done)
            return;
        done = true;
        if (inner != null)
        {
            inner.Dispose();
            inner = null;
        }
        var disposable = routine as IDisposable;
        if (disposable != null)
        {
            disposable.Dispose();
        }
    }
}
