/*
 * Runs a list of processes, advancing each once per Tick in the order added and disposing and
 * dropping those that finish. Execute wraps a coroutine or a process and returns a handle whose
 * Stop removes it early. Delay schedules an action after a wait. Dispose tears down whatever is
 * still listed, then runs the stored dispose action.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Executer : IDisposable, IProcessExecuter
{
    private System.Action disposeAction;
    private LinkedList<IProcess> processes = new LinkedList<IProcess>();

    private class Execution : IProcessExecution
    {
        public IProcess coro;
        public Executer parent;

        public void Stop()
        {
            parent.Terminate(coro);
            // Clearing coro makes a later Stop pass null to Terminate, which returns at once.
            coro = null;
        }

        public bool finished
        {
            get
            {
                // Stop drops the process, which counts as finished.
                return coro == null || coro.finished;
            }
        }
    }

    public IProcessExecution Execute(IEnumerator coroutine, ILivingState owner, Action dispose = null)
    {
        CoroProcess proc = new CoroProcess(coroutine, owner);
        processes.AddLast(proc);
        // Each call of this overload replaces the stored action, with null when none is given, so
        // only the latest call's action runs on Dispose; Delay goes through here too.
        disposeAction = dispose;
        return new Execution(){ coro = proc, parent = this };
    }

    public IProcessExecution Execute(IProcess process)
    {
        processes.AddLast(process);
        return new Execution(){ coro = process, parent = this };
    }

    public IProcessExecution Delay(Action act, float time, ILivingState owner = default(ILivingState))
    {
        return Execute(DelayCoro(act, time), owner);
    }

    private IEnumerator DelayCoro(Action act, float time)
    {
        yield return new BattleWait(time);
        act();
    }

    public void Terminate(IProcess coro)
    {
        if(coro == null)
            return;
        
        coro.Dispose();
        processes.Remove(coro);      
    }

    public void Tick(float dt)
    {
        if(processes.Count == 0)
            return;

        LinkedListNode<IProcess> node = processes.First;

        while (true)
        {  
            IProcess current = node.Value;
            // Next is read before the current node may be removed, even by its own Tick, so the walk
            // can continue; while the node stays listed it is read again, to see processes added meanwhile.
            LinkedListNode<IProcess> next = node.Next;
            current.Tick(dt);
            if (node.List == processes)
                next = node.Next;

            // A process finished on this pass is disposed and unlinked here; if its own Tick
            // already removed it, the List check skips the Remove.
            if (current.finished)
            {
                current.Dispose();
                if (node.List == processes)
                    processes.Remove(node);
            }

            if (next == null)
            {
                break;
            }

            node = next;
        }
    }

    public bool empty
    {
        get
        {
            return processes.Count == 0;
        }
    }

    public void Dispose()
    {
        // Disposes from the front until the list is empty, then runs the stored action once and
        // clears it, so a second Dispose does not run it again.
        while(processes.Count > 0)
        {  
            IProcess current = processes.First.Value;
            current.Dispose();
            processes.Remove(current);
        }
        if(disposeAction != null)
        {
            disposeAction();
        }
        disposeAction = default(Action);
    }
}
