using System;

/// <summary>
/// Whether something still lives; processes it owns stop when it does not.
/// </summary>
public interface ILivingState
{
    bool isAlive { get; }
}

/// <summary>
/// The life cycle: woken, spread (alive), then put to sleep, which fires fellAsleep and disposes
/// what was handed to DisposeWhenAsleep.
/// </summary>
public interface ILiving
{
    void WakeUp();
    void Spread();
    void ToSleep();
    IOnceEmptyStream fellAsleep { get; }
    void DisposeWhenAsleep(IDisposable disposable);
}

/// <summary>
/// The root of a tree of organisms.
/// </summary>
public interface IRoot
{
}

/// <summary>
/// A living part of a tree, set up with the organism that carries it and the tree's root.
/// </summary>
public interface IOrganism : ILiving
{
    void Setup(IOrganism c, IRoot r);
}

public interface IOrganism<TCarrier, TRoot> : IOrganism
{
    TCarrier carrier { get; set; }
    TRoot root { get; set; }
}
