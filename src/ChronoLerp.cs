/*
 * Feeds a callback a float that moves linearly between two values over a fixed duration.
 */
using System;

public class ChronoLerp : FiniteTimeProc
{
    private float from;
    private float to;
    private Action<float> action;

    public ChronoLerp(float duration, float inFrom, float inTo, Action<float> inAction)
        : base(duration)
    {
        from = inFrom;
        to = inTo;
        action = inAction;
    }

    public override void Update(float relativeTime)
    {
        // At relative time 0.25, going from 10 to 20 gives 12.5.
        action(from + (to - from) * relativeTime);
    }
}
