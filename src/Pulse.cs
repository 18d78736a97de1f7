/*
 * Time-based float effects: Pulse oscillates a value between two bounds, and the scaler classes
 * remap the elapsed fraction before passing it to a wrapped process.
 */
using System;
using UnityEngine;

public class Pulse : FiniteTimeProc
{
    private float from;
    private float to;
    private float wave;
    private Action<float> action;

    public Pulse(float duration, float inFrom, float inTo, float waveLength, Action<float> inAction)
        : base(duration)
    {
        from = inFrom;
        to = inTo;
        action = inAction;
        wave = waveLength;
    }
        
    public override void Update(float relativeTime)
    {
        // PingPong over half a wavelength gives a triangle wave with period wave; with wave 0.5,
        // relative time 0.25 yields to and 0.5 yields from.
        action(Mathf.Lerp(from, to, Mathf.PingPong(relativeTime / (wave * 0.5f), 1f)));
    }

    public override void Dispose()
    {
        base.Dispose();
        // Disposing hands the callback 0, not from.
        action(0);
    }
}

public abstract class TimeScalerBase : FiniteTimeProc
{
    protected FiniteTimeProc proc;

    public TimeScalerBase(FiniteTimeProc inProc)
        : base(inProc.timeTotal)
    {
        proc = inProc;
    }

    public override void Dispose()
    {
        proc.Dispose();
    }
}

public class Elastic : TimeScalerBase
{
    public Elastic(FiniteTimeProc inProc)
        : base(inProc)
    {
    }

    public override void Update(float t)
    {
        float p = 0.3f;
        // Gives 0 at t 0, about 1.35 at t 0.15 and within 0.001 of 1 at t 1. The inner process is
        // never ticked, so this wrapper's own timer decides finished.
        proc.Update(Mathf.Pow(2, -10 * t) * Mathf.Sin((t - p / 4) * (2 * Mathf.PI) / p) + 1);
    }
}
