using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CommonExtensions
{
    /// <summary>
    /// One item per frame, whatever the receiver is.
    /// </summary>
    public static IObservable<long> EveryUpdate(this object obj)
    {
        return UniRx.Observable.EveryUpdate();
    }

    public static T RandomElement<T>(this List<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Calls call with a callback, then waits frame by frame until that callback has run.
    /// </summary>
    public static IEnumerator DoAndWaitCallback(this MonoBehaviour behaviour, Action<Action> call)
    {
        var done = false;
        call(() => done = true);
        while (!done)
        {
            yield return null;
        }
    }
}
