// Stand-in for UnityEngine.MonoBehaviour and its coroutines: StartCoroutine runs the iterator at once up to its
// first yield; `yield return null` (or any plain value) waits a frame, WaitForSeconds waits game time, a yielded
// Coroutine or IEnumerator is waited for, WWW until it is done. Coroutines stop with their object.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts the routine even when the object is inactive. Unity refuses to start a coroutine
        /// on an inactive GameObject and logs an error instead.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            c.Resume();
            if (!c.done) Engine.coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Engine.coroutines.ToArray())
                if (c.owner == this) c.Stop();
        }

        internal override void OnSleep() => StopAllCoroutines();
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        object waitingFor;
        double resumeAt;
        internal int resumedFrame = -1;
        readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop()
        {
            done = true;
            waiters.Clear();
        }

        internal bool Ready()
        {
            switch (waitingFor)
            {
                case Coroutine c: return c.done;
                case WaitForSeconds _: return Time.exactTime >= resumeAt - 1e-6;
                case WWW w: return w.isDone;
                default: return true;
            }
        }

        internal void Resume()
        {
            if (done) return;
            resumedFrame = Engine.frameCount;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Engine.Report(e);
                more = false;
            }
            if (!more)
            {
                Finish();
                return;
            }
            waitingFor = routine.Current;
            switch (waitingFor)
            {
                case WaitForSeconds w:
                    resumeAt = Time.exactTime + w.seconds;
                    break;
                case IEnumerator nested:
                    waitingFor = owner.StartCoroutine(nested);
                    break;
            }
            if (waitingFor is Coroutine inner && !inner.done)
                inner.waiters.Add(this);
            else if (waitingFor is Coroutine)
                Resume();
        }

        void Finish()
        {
            done = true;
            foreach (var w in waiters.ToArray())
                if (!w.done && w.owner)
                    w.Resume();
            waiters.Clear();
        }
    }
}
