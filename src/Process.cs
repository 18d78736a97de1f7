using System;
using System.Collections;

/// <summary>
/// Work that runs by ticks until it is finished.
/// </summary>
public interface IProcess : IDisposable
{
    void Tick(float dt);
    bool finished { get; }
}

/// <summary>
/// A handle to a process started by an executer.
/// </summary>
public interface IProcessExecution
{
    void Stop();
    bool finished { get; }
}

public interface IProcessExecuter
{
    IProcessExecution Execute(IEnumerator coroutine, ILivingState owner, Action dispose = null);
    IProcessExecution Execute(IProcess process);
    IProcessExecution Delay(Action act, float time, ILivingState owner = default(ILivingState));
}
