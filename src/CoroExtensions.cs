/*
 * Lets a running execution be waited on as a process: the wrapper reports finished exactly when
 * the execution does.
 */
using UnityEngine;

public static class CoroExtensions
{
    public static IProcess Wait(this IProcessExecution exec)
    {
        return new ExecutionWait(exec);
    }

    class ExecutionWait : IProcess
    {
        IProcessExecution exec;

        public ExecutionWait(IProcessExecution exec_)
        {
            exec = exec_;
        }

        public bool finished
        {
            get
            {
                return exec.finished;
            }
        }

        /// <summary>
        /// Tick and Dispose do nothing, so disposing the wait leaves the watched execution running.
        /// </summary>
        public void Tick(float dt)
        {}
        public void Dispose()
        {}
    }
}
