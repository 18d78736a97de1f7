/*
 * Base for processes that last a fixed time: Tick counts down the remaining time and passes Update
 * the elapsed fraction, from 0 up to 1.
 */
using System;

public abstract class FiniteTimeProc : IProcess
{
    public float timeTotal;
    float timeLeft;

    public abstract void Update(float relativeTime);

    public FiniteTimeProc(float duration)
    {
        timeTotal = duration;
        timeLeft = timeTotal;
    }
    
    public void Tick(float dt)
    {
        timeLeft = System.Math.Max(timeLeft - dt, 0);
        // With 2 s total and a 0.5 s tick, timeLeft becomes 1.5 and Update gets 0.25; the clamp
        // makes the last call exactly 1.
        Update(1 - timeLeft / timeTotal);
    }

    public virtual bool finished
    {
        get
        {
            return timeLeft <= 0;
        }
    }

    public virtual void Dispose(){}
}
